/*
 * Builds a small road graph from four line strings and checks the route finder, edge reweighting
 * and nearest-vertex lookup against it. Roads() makes a fresh graph for each test, so the
 * reweighting in one test does not reach the others. Route() passes the waypoints straight to the
 * graph's route finder and hands back its freeform flag.
 */
using System.Collections.Generic;
using System.Linq;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Factory;
using NetTopologySuite.Geometries;
using Xunit;

namespace Depiction.Tests
{
    public class RoadGraphTests
    {
        // A straight road A-B-C along the equator, a longer detour A-D-C north of it, and a road E-F
        // that joins neither.
        private static readonly LatitudeLongitude A = new LatitudeLongitude(0, 0);
        private static readonly LatitudeLongitude B = new LatitudeLongitude(0, 0.01);
        private static readonly LatitudeLongitude C = new LatitudeLongitude(0, 0.02);
        private static readonly LatitudeLongitude D = new LatitudeLongitude(0.01, 0.015);
        private static readonly LatitudeLongitude E = new LatitudeLongitude(1, 1);
        private static readonly LatitudeLongitude F = new LatitudeLongitude(1, 1.01);

        private static LineString Road(params LatitudeLongitude[] positions)
        {
            // NetTopologySuite takes x first, so longitude goes before latitude in each
            // coordinate.
            return new LineString(positions.Select(p => new Coordinate(p.Longitude, p.Latitude)).ToArray());
        }

        private static IWeightedGraph Roads()
        {
            return new RoadGraphFactory().BuildRoadGraph(new List<LineString> { Road(A, B, C), Road(A, D), Road(D, C), Road(E, F) });
        }

        private static IList<LatitudeLongitude> Route(IWeightedGraph roads, out bool hasFreeformSegments, params LatitudeLongitude[] waypoints)
        {
            return roads.RouteFinder.FindRoute(waypoints, out hasFreeformSegments);
        }

        [Fact]
        public void RouteFollowsTheShortestRoadsThroughEachWaypoint()
        {
            IWeightedGraph roads = Roads();
            bool hasFreeformSegments;

            // Measured in degrees, A-B-C is 0.02 long against about 0.029 for A-D-C (0.018 plus
            // 0.011), so the straight road wins.
            Assert.Equal(new[] { A, B, C }, Route(roads, out hasFreeformSegments, A, C));
            Assert.False(hasFreeformSegments);

            // Each leg is routed on its own, and the shared waypoint D is not repeated. A to D
            // goes direct (0.018). D to B goes through C, about 0.021, against 0.028 back through
            // A.
            Assert.Equal(new[] { A, D, C, B }, Route(roads, out hasFreeformSegments, A, D, B));
            Assert.False(hasFreeformSegments);
        }

        [Fact]
        public void RouteGoesRoundADestroyedSegment()
        {
            IWeightedGraph roads = Roads();
            // Edges are matched in either direction. ToList takes the matches before any is
            // reweighted, so the edge query is not still being enumerated while WeightEdge runs.
            foreach (var edge in roads.Graph.Edges.Where(e => e.Source.Equals(B) && e.Target.Equals(C) || e.Source.Equals(C) && e.Target.Equals(B)).ToList())
            {
                roads.WeightEdge(edge, 1000000);
            }
            bool hasFreeformSegments;

            Assert.Equal(new[] { A, D, C }, Route(roads, out hasFreeformSegments, A, C));
            Assert.False(hasFreeformSegments);
        }

        [Fact]
        public void LegsTheRoadsCannotCarryAreDrawnStraightAndReported()
        {
            IWeightedGraph roads = Roads();
            bool hasFreeformSegments;

            // B and E share no road, so that leg is drawn as a straight line while A-B and E-F
            // still follow roads. The flag reports the straight leg.
            Assert.Equal(new[] { A, B, E, F }, Route(roads, out hasFreeformSegments, A, B, E, F));
            Assert.True(hasFreeformSegments);

            var offTheRoads = new LatitudeLongitude(0.5, 0.5);
            Assert.Equal(new[] { A, offTheRoads }, Route(roads, out hasFreeformSegments, A, offTheRoads));
            Assert.True(hasFreeformSegments);
        }

        [Fact]
        public void NearestNodeIsTheClosestRoadPosition()
        {
            IWeightedGraph roads = Roads();

            // In degrees the first probe is about 0.0022 from B and 0.0089 from D. The second
            // probe lies far north and is closest to D: 0.19 away, against 0.2 for B and C.
            Assert.Equal(B, roads.FindNearestNode(new LatitudeLongitude(0.002, 0.011)));
            Assert.Equal(D, roads.FindNearestNode(new LatitudeLongitude(0.2, 0.01)));
            // ContainsVertex matches D's exact position; a point just beside it is not a vertex.
            Assert.True(roads.ContainsVertex(new LatitudeLongitude(0.01, 0.015)));
            Assert.False(roads.ContainsVertex(new LatitudeLongitude(0.01, 0.02)));
        }
    }
}
