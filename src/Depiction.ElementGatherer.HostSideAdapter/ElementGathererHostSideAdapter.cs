using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.ElementGatherer.Contract;
using Depiction.ElementGatherer.HostView;

namespace Depiction.ElementGatherer.HostSideAdapter
{
    [HostAdapter]
    public class ElementGathererHostSideAdapter : ElementGathererHostView
    {
        private readonly IElementGathererContract contract;

        public ElementGathererHostSideAdapter(IElementGathererContract contract)
        {
            this.contract = contract;
            this.contract.ReportProgress += contract_ReportProgress;
            this.contract.ChangeTitle += contract_ChangeTitle;
        }

        #region Implementation of IElementGatherer

        public IElement[] GatherElements(BoundingBox area, Dictionary<string, string> parameters)
        {
            return contract.GatherElements(area, parameters);
        }

        public bool CanBeUsedForDetails { get {return contract.CanBeUsedForDetails;} }

        private Action<int> ReportProgressImpl;

        // The add and remove must be synchronized since
        // they ensure thread-safety of the pipeline operations.
        // Fortunately the compiler has a MethodImplOptions
        // named constant that you add to the method to
        // to do this synchronization for you (Synchronized).
        public event Action<int> ReportProgress
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { ReportProgressImpl += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { ReportProgressImpl -= value; }
        }

        private Action<string> ChangeTitleImpl;

        // The add and remove must be synchronized since
        // they ensure thread-safety of the pipeline operations.
        // Fortunately the compiler has a MethodImplOptions
        // named constant that you add to the method to
        // to do this synchronization for you (Synchronized).
        public event Action<string> ChangeTitle
        {
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { ChangeTitleImpl += value; }
            [System.Runtime.CompilerServices.MethodImpl(
                System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { ChangeTitleImpl -= value; }
        }

        private void contract_ReportProgress(int progressPercentage)
        {
            if (ReportProgressImpl != null)
                ReportProgressImpl(progressPercentage);
        }

        private void contract_ChangeTitle(string newTitle)
        {
            if (ChangeTitleImpl != null)
                ChangeTitleImpl(newTitle);
        }

        public bool IsLiveFeed { get { return contract.IsLiveFeed; } }

        public bool IsRefreshable { get { return contract.IsRefreshable; } }

        #endregion IElementGatherer Iplementation

        #region Implementation of IElementGatherer2

        public bool IsQuickStart{get{return contract.IsQuickStart; }}

        #endregion

        #region Implementation of IDataRequestView

        public string ToolTipText { get { return contract.ToolTipText; } }

        public string DisplayName { get { return contract.DisplayName; } }

        public string HoverText { get { return contract.HoverText; } }

        public void Cancel() { contract.Cancel(); }

        public bool IsCanceled { get { return contract.IsCanceled; } }

        #endregion IDataRequestView Implementation
    }
}
