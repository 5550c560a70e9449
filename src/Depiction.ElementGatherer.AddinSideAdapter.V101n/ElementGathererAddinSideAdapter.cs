/*
 * Exposes an element-gathering add-in view through the gatherer contract so the System.AddIn
 * pipeline can use it from the host side. Every member forwards to the wrapped view, and the
 * constructor hooks the view's progress and title events and re-raises them as this adapter's own
 * events.
 */
using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.ElementGatherer.AddinView.V101n;
using Depiction.ElementGatherer.Contract;

namespace Depiction.ElementGatherer.AddinSideAdapter.V101n
{
    [AddInAdapter]
    public class ElementGathererAddinSideAdapter : ContractBase, IElementGathererContract
    {
        private readonly ElementGathererAddinView addinView;
        public ElementGathererAddinSideAdapter( ElementGathererAddinView addinView )
        {
            this.addinView = addinView;

            // Subscribing here means view events are relayed from construction onward.
            addinView.ReportProgress += new Action<int>(addinView_ReportProgress);
            addinView.ChangeTitle += new Action<string>(addinView_ChangeTitle);
        }

        /// <summary>
        /// Area and parameters pass through unchanged, and the view's array is returned as is.
        /// </summary>
        public IElement[] GatherElements( API.ValueObject.BoundingBox area, Dictionary<string, string> parameters )
        {
            return addinView.GatherElements( area, parameters );
        }

        public bool CanBeUsedForDetails
        {
            get { return addinView.CanBeUsedForDetails; }
        }

        public event Action<int> ReportProgress;
        public event Action<string> ChangeTitle;
        private void addinView_ReportProgress( int progressPercentage )
        {
            // With no subscriber the update is dropped rather than throwing a null-reference
            // exception.
            if (ReportProgress != null)
                ReportProgress( progressPercentage );
        }

        private void addinView_ChangeTitle( string newTitle )
        {
            // Same null guard as progress, so a title change with no listener is ignored.
            if (ChangeTitle != null)
                ChangeTitle( newTitle );
        }

        public bool IsLiveFeed
        {
            get { return addinView.IsLiveFeed; }
        }

        public bool IsQuickStart
        {
            get { return addinView.IsQuickStart; }
        }

        public bool IsRefreshable
        {
            get { return addinView.IsRefreshable; }
        }

        public string ToolTipText
        {
            get { return addinView.ToolTipText; }
        }

        public string DisplayName
        {
            get { return addinView.DisplayName; }
        }
        
        public string HoverText
        {
            get { return addinView.HoverText; }
        }
        
        public void Cancel() {
            // Cancellation state lives only in the view, so IsCanceled below reads it back from
            // there.
            addinView.Cancel( );
        }

        public bool IsCanceled {
            get { return addinView.IsCanceled; }
        }
    }
}
