/*
 * The element-gatherer pipeline's contract between the add-in-side and host-side adapters.
 */
using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.ElementGatherer.Contract
{
    /// <summary>
    /// Each add-in-side adapter must implement every member here. When an older view lacks a
    /// member, its adapter supplies a fixed answer, as the V101j adapter does for IsRefreshable.
    /// </summary>
    [AddInContract]
    public interface IElementGathererContract : IContract
    {
        IElement[] GatherElements(BoundingBox area, Dictionary<string, string> parameters);
        bool CanBeUsedForDetails { get; }
        /// <summary>
        /// The V101j adapter raises these two events whenever its view raises the events of the
        /// same names.
        /// </summary>
        event Action<int> ReportProgress;
        event Action<string> ChangeTitle;
        bool IsLiveFeed { get; }
        bool IsQuickStart { get; }
        bool IsRefreshable { get; }
        string ToolTipText { get; }
        string DisplayName { get; }
        string HoverText { get; }
        void Cancel();
        bool IsCanceled { get; }
    }
}
