/*
 * Produces a single street-map image element for a requested region and exposes it as a Depiction
 * gatherer add-in. GatherElements builds the map image info with OpenStreetMapImageBuilder, hands
 * it to the librarian to turn into an element, and returns it in a one-item array. Cancel sets
 * IsCanceled, which GatherElements checks after each of these two steps.
 */
#region

using System;
using System.AddIn;
using System.Collections.Generic;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.ElementGatherer.AddinView.V101j;

#endregion

namespace OpenStreetMapsGatherer
{
    [AddIn("OpenStreetMapsGatherer", Version = "1.0.0")]
    public class OpenStreetMap : ElementGathererAddinView, IElementGatherer, IElementGathererChangeTitle, IDataRequestView
    {
        /// <summary>
        /// Shared by ToolTipText, DisplayName and HoverText, so all three show the same text.
        /// </summary>
        private const string name = "Street Map (OpenStreetMap)";

        public event Action<int> ReportProgress;

        public event Action<string> ChangeTitle;

        public bool IsRefreshable
        {
            get { return false; }
        }

        /// <summary>
        /// Returns null if the map build fails, if the librarian yields no element, or if
        /// cancellation is seen after either step.
        /// </summary>
        public IElement[] GatherElements(BoundingBox Region, Dictionary<string, string> Parameters)
        {
            ImageElementInfo elementInfo = new OpenStreetMapImageBuilder(Region).GetMap();

            if (elementInfo == null || IsCanceled)
                return null;

            IElement element = DepictionAccess.Librarian.CreateImageElement(elementInfo);
            if (element == null)
                return null;

            // Checked again because Cancel can be called while the element is being created.
            if (IsCanceled)
                return null;

            return new [] { element };
        }

        public bool CanBeUsedForDetails
        {
            get { return true; }
        }

        /// <summary>
        /// getter / setter for IsCanceled
        /// </summary>
        public bool IsCanceled { get; private set; }

        /// <summary>
        /// The gatherer should quit as soon as possible if this gets called
        /// </summary>
        public void Cancel()
        {
            // Nothing in this class sets the flag back to false once it is raised.
            IsCanceled = true;
        }

        public bool IsLiveFeed
        {
            get { return false; }
        }

        public string ToolTipText
        {
            get { return name; }
        }

        public string DisplayName
        {
            get { return name; }
        }

        public string HoverText
        {
            get { return name; }
        }

        public bool IsQuickStart
        {
            get { return false; }
        }
    }
}
