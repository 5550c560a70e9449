using System.Collections.Generic;
using Depiction.API.Interface;
using GeoAPI.Geometries;

namespace Depiction.Core.Interface
{
    public interface IRoadGraphFactory
    {
        IWeightedGraph BuildRoadGraph(IList<ILineString> segments);
    }
}
