/*
 * Routes along a road graph: each leg between consecutive waypoints is the lightest path by edge
 * weight (Dijkstra); a leg that the graph cannot carry is drawn straight and reported.
 */
using System.Collections.Generic;
using System.Linq;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using QuickGraph;
using QuickGraph.Algorithms;

namespace Depiction.DomainModel.RoadNetwork
{
    public class RouteFinder : IRouteFinder
    {
        private readonly RoadGraph roadGraph;

        public RouteFinder(RoadGraph roadGraph)
        {
            this.roadGraph = roadGraph;
        }

        /// <summary>
        /// The positions along the route through the waypoints, in order. hasFreeformSegments is
        /// true when a waypoint is off the graph or no road joins it to the one before.
        /// </summary>
        public IList<LatitudeLongitude> FindRoute(IEnumerable<LatitudeLongitude> waypointList, out bool hasFreeformSegments)
        {
            hasFreeformSegments = false;
            var route = new List<LatitudeLongitude>();
            LatitudeLongitude previous = null;
            foreach (var waypoint in waypointList)
            {
                if (previous != null)
                {
                    var leg = FindLeg(previous, waypoint);
                    if (leg == null)
                    {
                        hasFreeformSegments = true;
                        route.Add(waypoint);
                    }
                    else
                    {
                        route.AddRange(leg.Select(edge => edge.Target));
                    }
                }
                else
                {
                    route.Add(waypoint);
                }
                previous = waypoint;
            }
            return route;
        }

        private IEnumerable<IEdge<LatitudeLongitude>> FindLeg(LatitudeLongitude start, LatitudeLongitude end)
        {
            if (!roadGraph.ContainsVertex(start) || !roadGraph.ContainsVertex(end)) return null;
            if (start.Equals(end)) return Enumerable.Empty<IEdge<LatitudeLongitude>>();

            var pathsFromStart = roadGraph.Graph.ShortestPathsDijkstra(roadGraph.EdgeWeight, start);
            IEnumerable<IEdge<LatitudeLongitude>> path;
            return pathsFromStart(end, out path) ? path : null;
        }
    }
}
