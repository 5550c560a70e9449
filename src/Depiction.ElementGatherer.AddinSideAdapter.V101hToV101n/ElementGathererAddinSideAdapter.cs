/*
 * Wraps an add-in view so that it meets the element-gatherer contract used across the add-in
 * pipeline boundary. Member calls and property reads are forwarded to the wrapped view, except
 * IsRefreshable. The constructor subscribes to the view's progress event, and the handler
 * re-raises each percentage through this adapter's own ReportProgress event.
 */
using System;
using System.AddIn.Pipeline;
using Depiction.ElementGatherer.AddinView;
using Depiction.ElementGatherer.Contract;

namespace Depiction.ElementGatherer.AddinSideAdapter.V101hToV101n {

    /// <summary>
    /// The AddInAdapter attribute lets the System.AddIn pipeline find this class as the add-in-side
    /// adapter.
    /// </summary>
    [AddInAdapter]
    public class ElementGathererAddinSideAdapter : ContractBase, IElementGathererContract {
        private readonly ElementGathererAddinView addinView;

        public ElementGathererAddinSideAdapter(ElementGathererAddinView addinView) {
            this.addinView = addinView;
            // The subscription is made here so progress raised by the view reaches subscribers of
            // this adapter.
            addinView.ReportProgress += addinView_ReportProgress;
        }
        public Depiction.API.Interface.IElement[] GatherElements(Depiction.API.ValueObject.BoundingBox area, System.Collections.Generic.Dictionary<string, string> parameters) {
            return addinView.GatherElements(area, parameters);
        }
        public bool CanBeUsedForDetails {
            get { return addinView.CanBeUsedForDetails; }
        }
        public event Action<int> ReportProgress;
        public event Action<string> ChangeTitle;
        public bool IsLiveFeed {
            get {
                return addinView.IsLiveFeed;
            }
        }
        public bool IsQuickStart {
            get {
                return addinView.IsQuickStart;
            }
        }
        public bool IsRefreshable {
            // Fixed at false rather than read from the view.
            get { return false; }
        }
        public string ToolTipText {
            get { return addinView.ToolTipText; }
        }
        public string DisplayName {
            get { return addinView.DisplayName; }
        }
        public string HoverText {
            get { return addinView.HoverText; }
        }
        public void Cancel() {
            addinView.Cancel();
        }
        public bool IsCanceled {
            get { return addinView.IsCanceled; }
        }
        private void addinView_ReportProgress(int progressPercentage) {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from throwing. With no subscribers, the progress value is dropped.
            var handler = ReportProgress;
            if (handler != null) handler(progressPercentage);
        }
    }
}
