/*
 * Adapts a V101j element gatherer (one that can change its title but predates the refreshable
 * flag) to the element-gatherer contract; such a gatherer is never refreshable.
 */
using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.ElementGatherer.AddinView.V101j;
using Depiction.ElementGatherer.Contract;

namespace Depiction.ElementGatherer.AddinSideAdapter.V101j
{
    /// <summary>
    /// Lives on the add-in side of the pipeline. The host reaches a V101j gatherer only through
    /// this implementation of the contract, which forwards each member to the wrapped view.
    /// </summary>
    [AddInAdapter]
    public class ElementGathererAddinSideAdapter : ContractBase, IElementGathererContract
    {
        private readonly ElementGathererAddinView addinView;

        public ElementGathererAddinSideAdapter(ElementGathererAddinView addinView)
        {
            this.addinView = addinView;
            // The lambdas read the adapter's own events each time the view fires, so handlers the
            // host attaches after construction still receive progress and title changes. When no
            // handler is attached, the raise is skipped instead of invoking null.
            addinView.ReportProgress += progress => { if (ReportProgress != null) ReportProgress(progress); };
            addinView.ChangeTitle += title => { if (ChangeTitle != null) ChangeTitle(title); };
        }

        public event Action<int> ReportProgress;
        public event Action<string> ChangeTitle;

        public IElement[] GatherElements(BoundingBox area, Dictionary<string, string> parameters)
        {
            return addinView.GatherElements(area, parameters);
        }

        public bool CanBeUsedForDetails { get { return addinView.CanBeUsedForDetails; } }
        public bool IsLiveFeed { get { return addinView.IsLiveFeed; } }
        public bool IsQuickStart { get { return addinView.IsQuickStart; } }
        /// <summary>
        /// The V101j view has no refreshable flag, so the contract's IsRefreshable is answered here
        /// with a constant false.
        /// </summary>
        public bool IsRefreshable { get { return false; } }
        public string ToolTipText { get { return addinView.ToolTipText; } }
        public string DisplayName { get { return addinView.DisplayName; } }
        public string HoverText { get { return addinView.HoverText; } }
        public void Cancel() { addinView.Cancel(); }
        public bool IsCanceled { get { return addinView.IsCanceled; } }
    }
}
