/*
 * Builds the road graph of a road network element from its road segments.
 */
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Interface;
using Depiction.DomainModel.RoadNetwork;
using NetTopologySuite.Geometries;

namespace Depiction.DomainModel.Factory
{
    public class RoadGraphFactory : IRoadGraphFactory
    {
        /// <summary>
        /// Each consecutive pair of coordinates becomes one road: a segment with n points adds n−1
        /// roads, and one with fewer than two points adds none.
        /// </summary>
        public IWeightedGraph BuildRoadGraph(IList<LineString> segments)
        {
            var roadGraph = new RoadGraph();
            foreach (var segment in segments)
            {
                var coordinates = segment.Coordinates;
                for (int i = 1; i < coordinates.Length; i++)
                {
                    // Coordinates hold longitude in X and latitude in Y, so Y comes first; for
                    // example (X=-122.3, Y=47.6) becomes latitude 47.6 and longitude -122.3.
                    roadGraph.AddRoad(new LatitudeLongitude(coordinates[i - 1].Y, coordinates[i - 1].X),
                                      new LatitudeLongitude(coordinates[i].Y, coordinates[i].X));
                }
            }
            return roadGraph;
        }
    }
}
