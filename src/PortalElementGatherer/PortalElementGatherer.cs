/*
 * Gathers elements for a map area from a portal through an add-in. GatherElements passes the
 * bounding box and parameters to PortalElementRetriever with SourceType.ElementSet and returns the
 * elements it gets back. Before that request, it asks the retriever for the entry's title, but
 * only when something has subscribed to ChangeTitle. That title then replaces the "Searching..."
 * placeholder that the tooltip, display name and hover text all return. The four capability flags
 * are fixed to false, and each event keeps its handlers in a private delegate field.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.ElementGatherer.AddinView.V101j;
using static Depiction.API.DepictionAccess;

namespace PortalElementGatherer
{
    [AddIn("PortalElementGatherer")]
    public class PortalElementGatherer : ElementGathererAddinView, IElementGatherer, IElementGathererChangeTitle, IDataRequestView
    {
        string gathererName = "Searching...";

        private Action<int> reportProgress;
        public event Action<int> ReportProgress
        {
            // Synchronized on an instance accessor locks this object, so a concurrent add and
            // remove cannot lose a handler in the read-modify-write of +=.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { this.reportProgress += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.reportProgress -= value; }
        }

        public IElement[] GatherElements(BoundingBox area, Dictionary<string, string> parameters)
        {
            if (this.changeTitle != null)
            {
                this.gathererName = PortalElementRetriever.GetPortalEntryTitle(parameters);
                this.changeTitle(this.gathererName);
            }

            IElement[] elements = PortalElementRetriever.RequestElementsFromPortal(area, parameters, SourceType.ElementSet);

            return elements;
        }

        public void Cancel()
        {
            IsCanceled = true;
        }

        public bool IsCanceled { get; private set; }

        public string ToolTipText 
        {
            get { return this.gathererName; }
        }

        public string DisplayName 
        {
            get { return this.gathererName; }
        }

        public string HoverText 
        {
            get { return this.gathererName; }
        }

        public bool CanBeUsedForDetails
        {
            get { return false; }
        }

        public bool IsLiveFeed
        {
            get { return false; }
        }

        public bool IsRefreshable
        {
            get { return false; }
        }

        public bool IsQuickStart 
        { 
            get { return false; }
        }

        private Action<string> changeTitle;
        public event Action<string> ChangeTitle
        {
            [MethodImpl(MethodImplOptions.Synchronized)] add { this.changeTitle += value; }
            [MethodImpl(MethodImplOptions.Synchronized)] remove { this.changeTitle -= value; }
        }
    }
}
