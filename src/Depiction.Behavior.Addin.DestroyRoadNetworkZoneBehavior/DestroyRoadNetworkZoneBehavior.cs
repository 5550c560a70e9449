/*
 * Makes road segments inside a chosen element's zone of influence unusable by giving them a very
 * large weight. The behavior reads the subscriber's "RoadGraph" property as a weighted graph and
 * keeps it in a field. If the destroyer has a zone geometry and is not already in the deleting
 * list, it collects every graph edge whose straight line intersects that geometry. It then
 * reweights those edges and reports the subscriber as changed.
 */
#region using directives
using System;
using System.AddIn;
using System.Collections.Generic;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Behavior.AddinView;
using NetTopologySuite.Geometries;
using QuickGraph;
#endregion

namespace Depiction.Behavior.Addin.DestroyRoadNetworkZoneBehavior
{
    [AddIn("DestroyZone", Version = "1.0.0")]
    public class DestroyRoadNetworkZoneBehavior : BehaviorAddinView
    {
        /// <summary>
        /// Affected edges get this weight instead of being removed, so the graph keeps all its
        /// vertices and edges.
        /// </summary>
        private const double unusableWeight = 1000000;
        #region Constructors
        public DestroyRoadNetworkZoneBehavior()
        {
        }

        #endregion

        /// <summary>
        /// The single parameter's name "Destroyer" is the key InternalDoBehavior reads from the
        /// parameter bag.
        /// </summary>
        private static readonly ParameterInfo[] parameters =
        {
            new ParameterInfo("Destroyer",typeof(IElement))
            {
                ParameterDescription = "Specify which element destroys the road network (this is usually the publisher)",
                ParameterName = "Choose the Publisher"
            },
        };
        #region Properties
        public override ParameterInfo[] Parameters
        {
            get { return parameters; }
        }

        public override string FriendlyName
        {
            get { return "Destroy road network"; }
        }

        public override string Description
        {
            get { return "Makes all road segments within the Destroyer elements zone of influence unusable";}
        }
        #endregion

        private readonly List<IElement> deletingObject = new List<IElement>();
        IWeightedGraph roadGraph;


        protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, Object> parameterBag)
        {
            var destroyer = parameterBag["Destroyer"] as IElement;
            var roadGraphProperty = subscriber.GetProperty("RoadGraph");
           
            // A subscriber without a RoadGraph property is rejected with an exception before any
            // edge is touched.
            if (roadGraphProperty == null)
                throw new Exception(
                        String.Format("the '{0}' behavior expects its 'Cause' element to be a Road Network", FriendlyName));

            roadGraph = roadGraphProperty.Value as IWeightedGraph;
            DestroyZone(destroyer);
            // The subscriber is reported as changed even when DestroyZone returned early without
            // reweighting anything.
            return new BehaviorResult {SubscriberHasChanged = true};
         
        }
        private void DestroyZone(IElement element)
        {
            // An element with no zone, or no zone geometry, leaves the graph unchanged.
            if (element.ZoneOfInfluence == null || element.ZoneOfInfluence.Geometry == null || deletingObject.Contains(element))
                return;

            DestroyAndSetRoadGraphZone(element);
                   
        }

        private void DestroyAndSetRoadGraphZone(IElement element)
        {
            DestroyEdges(element.ZoneOfInfluence);
        }

        private void DestroyEdges(IZoneOfInfluence zoneOfInfluence)
        {
            IList<IEdge<LatitudeLongitude>> affectedEdges = GetAffectedEdges(zoneOfInfluence);
            WeightEdges(affectedEdges, unusableWeight);
        }

        private void WeightEdges(IList<IEdge<LatitudeLongitude>> edges, double EdgeWeight)
        {
            
            // Each listed edge's weight is overwritten through the stored graph; an empty list
            // changes nothing.
            foreach (IEdge<LatitudeLongitude> edge in edges)
            {
                this.roadGraph.WeightEdge(edge, EdgeWeight);
            }
        }

        private IList<IEdge<LatitudeLongitude>> GetAffectedEdges(IZoneOfInfluence zoneOfInfluence)
        {
            var precisionModel = new PrecisionModel();
            GeometryFactory geometryFactory = new GeometryFactory(precisionModel, 32767);

            var affectedEdges = new List<IEdge<LatitudeLongitude>>();
            IVertexAndEdgeListGraph<LatitudeLongitude, IEdge<LatitudeLongitude>> graph = this.roadGraph.Graph;
            foreach (IEdge<LatitudeLongitude> edge in graph.Edges)
            {
                // Each edge becomes a two-point line in x = longitude, y = latitude order; an edge
                // from (lat 47, lon -122) to (lat 48, lon -121) becomes the line (-122, 47) to
                // (-121, 48).
                Coordinate[] coordinates = new Coordinate[2];
                coordinates[0] = new Coordinate(edge.Source.Longitude, edge.Source.Latitude);
                coordinates[1] = new Coordinate(edge.Target.Longitude, edge.Target.Latitude);
                DepictionGeometry edgeGeometry = new DepictionGeometry(geometryFactory.CreateLineString(coordinates));

                // The zone is locked while its geometry is read, so the null check and the
                // intersection test see the same geometry; if it is null, that edge is skipped.
                lock (zoneOfInfluence)
                {
                    if (zoneOfInfluence.Geometry == null)
                    {
                        continue;
                    }
                    // The whole straight segment is tested, not just its endpoints.
                    if (edgeGeometry.Intersects(zoneOfInfluence.Geometry))
                    {
                        affectedEdges.Add(edge);
                    }
                }
            }
            return affectedEdges;
        }
    }

}
