/*
 * An activated element-gatherer add-in as the program's commands and lists hold it: it passes the
 * requests on to the add-in and adds what the program keeps beside it (the add-in's description,
 * the Quickstart item it was asked for, the source type its elements are added under, and the
 * handle a live feed waits on between gatherings, which Refresh sets to gather again at once).
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.ElementGatherer.HostView;
using Depiction.UI.Core.Interface;

namespace Depiction.DomainModel.Pusher
{
    public interface IElementGathererInternal : IElementGatherer, IElementGathererChangeTitle, IElementGathererRefreshable, IDataRequestViewInternal
    {
        string Description { get; }
    }

    public class ElementGathererProxy : IElementGathererInternal
    {
        private readonly ElementGathererHostView gatherer;

        public ElementGathererProxy(ElementGathererHostView gatherer, string description)
        {
            this.gatherer = gatherer;
            Description = description;
            gatherer.ReportProgress += progress => { if (ReportProgress != null) ReportProgress(progress); };
            gatherer.ChangeTitle += title => { if (ChangeTitle != null) ChangeTitle(title); };
        }

        public string Description { get; private set; }
        public SourceType SourceType { get; set; }
        public WebService.QuickstartItem QuickStartData { get; set; }
        public EventWaitHandle WaitHandle { get; set; }

        public event Action<int> ReportProgress;
        public event Action<string> ChangeTitle;

        /// <summary>
        /// Wakes a live feed waiting between gatherings so that it gathers again now.
        /// </summary>
        public void Refresh()
        {
            if (WaitHandle != null)
                WaitHandle.Set();
        }

        public IElement[] GatherElements(BoundingBox area, Dictionary<string, string> parameters)
        {
            return gatherer.GatherElements(area, parameters);
        }

        public bool CanBeUsedForDetails { get { return gatherer.CanBeUsedForDetails; } }
        public bool IsLiveFeed { get { return gatherer.IsLiveFeed; } }
        public bool IsQuickStart { get { return gatherer.IsQuickStart; } }
        public bool IsRefreshable { get { return gatherer.IsRefreshable; } }
        public string ToolTipText { get { return gatherer.ToolTipText; } }
        public string DisplayName { get { return gatherer.DisplayName; } }
        public string HoverText { get { return gatherer.HoverText; } }
        public bool IsCanceled { get { return gatherer.IsCanceled; } }

        public void Cancel()
        {
            gatherer.Cancel();
        }
    }
}
