/*
 * A road network as a weighted graph: each road segment is an edge in both directions between its
 * end positions, weighted by its length in metres until WeightEdge sets another weight.
 */
using System.Collections.Generic;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using QuickGraph;

namespace Depiction.DomainModel.RoadNetwork
{
    /// <summary>
    /// Positions become vertices of a QuickGraph adjacency graph built with parallel edges off, and
    /// the weights sit in a separate dictionary keyed by the edge objects the graph holds. The
    /// RouteFinder made in the constructor is handed this graph and can read those weights through
    /// EdgeWeight. FindNearestNode snaps any position onto the nearest vertex, the point from which
    /// a route can start or end.
    /// </summary>
    public class RoadGraph : IWeightedGraph
    {
        private readonly AdjacencyGraph<LatitudeLongitude, IEdge<LatitudeLongitude>> graph = new AdjacencyGraph<LatitudeLongitude, IEdge<LatitudeLongitude>>(false);
        private readonly Dictionary<IEdge<LatitudeLongitude>, double> weights = new Dictionary<IEdge<LatitudeLongitude>, double>();

        public RoadGraph()
        {
            RouteFinder = new RouteFinder(this);
        }

        public IVertexAndEdgeListGraph<LatitudeLongitude, IEdge<LatitudeLongitude>> Graph
        {
            get { return graph; }
        }

        public IRouteFinder RouteFinder { get; private set; }

        public void AddRoad(LatitudeLongitude start, LatitudeLongitude end)
        {
            // A road whose two ends are the same position would only add a loop from a vertex to
            // itself, so it is skipped.
            if (start.Equals(end)) return;
            AddEdge(start, end);
            AddEdge(end, start);
        }

        private void AddEdge(LatitudeLongitude source, LatitudeLongitude target)
        {
            var edge = new Edge<LatitudeLongitude>(source, target);
            // With parallel edges off this returns false when the same source and target are
            // already joined, so a repeated road keeps its first weight, including one set by
            // WeightEdge.
            if (graph.AddVerticesAndEdge(edge))
            {
                weights[edge] = source.DistanceTo(target, MeasurementSystemAndScale.Metric);
            }
        }

        public void WeightEdge(IEdge<LatitudeLongitude> edge, double edgeWeight)
        {
            weights[edge] = edgeWeight;
        }

        internal double EdgeWeight(IEdge<LatitudeLongitude> edge)
        {
            // Throws KeyNotFoundException for an edge that neither AddEdge nor WeightEdge has
            // recorded.
            return weights[edge];
        }

        /// <summary>
        /// The graph's position closest to inCoord, or null for an empty graph.
        /// </summary>
        public LatitudeLongitude FindNearestNode(LatitudeLongitude inCoord)
        {
            LatitudeLongitude nearest = null;
            double nearestDistance = double.MaxValue;
            foreach (var vertex in graph.Vertices)
            {
                double distance = vertex.DistanceTo(inCoord, MeasurementSystemAndScale.Metric);
                // Strictly less, so when two vertices are equally near, the first one enumerated
                // wins.
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = vertex;
                }
            }
            return nearest;
        }

        public bool ContainsVertex(LatitudeLongitude vertex)
        {
            return vertex != null && graph.ContainsVertex(vertex);
        }
    }
}
