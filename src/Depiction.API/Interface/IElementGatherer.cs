/*
 * A data request that returns elements for a bounding box using string parameters, reports
 * progress as an integer and flags live-feed and quick-start sources.
 */
using System.Collections.Generic;
using Depiction.API.ValueObject;

namespace Depiction.API.Interface
{
    public interface IElementGatherer : IDataRequestView
    {
        IElement[] GatherElements(BoundingBox area, Dictionary<string,string> parameters);
        bool CanBeUsedForDetails { get; }

        event System.Action<int> ReportProgress;
        bool IsLiveFeed { get; }
        bool IsQuickStart { get; }
    }
}
