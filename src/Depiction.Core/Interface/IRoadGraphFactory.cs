/*
 * Builds a weighted road graph from a list of NetTopologySuite line strings.
 */
using System.Collections.Generic;
using Depiction.API.Interface;
using NetTopologySuite.Geometries;

namespace Depiction.Core.Interface
{
    public interface IRoadGraphFactory
    {
        IWeightedGraph BuildRoadGraph(IList<LineString> segments);
    }
}
