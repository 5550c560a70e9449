/*
 * Snaps an element to the nearest node of the depiction's road network, or rebuilds a freeform
 * route when the element belongs to one. InternalDoBehavior checks the parent first, and a
 * freeform parent skips the road graph entirely. Otherwise it looks up the first element tagged
 * "RoadNetwork" and its RoadGraph property. With a graph, FindNearestNode moves the element and
 * records IsSetToNode and nodePosition, which a later run without a graph reads back to restore
 * the position.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using Depiction.API;
using Depiction.API.ExtensionMethods;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.API.Interface;
using Depiction.Behavior.AddinView;
using ParameterInfo = Depiction.API.ValueObject.ParameterInfo;

namespace Depiction.Behavior.Addin.FindNearestNodeInRoadNetworkBehavior
{
    [AddIn("FindNearestNode", Version = "1.0.0")]
    public class FindNearestNodeInRoadNetworkBehavior : BehaviorAddinView
    {
        public override ParameterInfo[] Parameters { get { return null; } }
        public override string FriendlyName
        {
            get { return "Find road network node"; }
        }
        public override string Description
        {
            get { return "Finds the road network node that is closest to the subscriber and moves it to that location"; }
        }

        protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
        {
            // A freeform parent takes precedence: the route is rebuilt from a copy of the parent's
            // children, and the method returns before any road graph lookup or interaction update.
            if(subscriber.Parent != null && subscriber.Parent.HasProperty("Freeform"))
            {
                //This will cause the freeform route to be recomputed and redrawn
                var elements = new List<IElement>(subscriber.Parent.Children);
                var routeService = new FreeformRouteService();
                routeService.BuildFreeformRoute(elements, subscriber.Parent);
                return new BehaviorResult();
            }

            var roadNetworkElement = DepictionAccess.Depiction.GetFirstElementByTag("RoadNetwork");
            // A missing RoadNetwork element and a RoadGraph value that is not an IWeightedGraph
            // both give null, which sends control to the no-network branch.
            var roadGraph = (roadNetworkElement != null) ? roadNetworkElement.GetProperty("RoadGraph").Value as IWeightedGraph : null;
            if(roadGraph == null)
            {
                // An element snapped on an earlier run is put back at its recorded node position,
                // and the user is told the network is gone.
                if(subscriber.Query<bool>(".IsSetToNode"))
                {
                    subscriber.SetPosition(subscriber.Query<LatitudeLongitude>(".nodePosition"));
                    DepictionAccess.NotificationService.SendNotification("The road network used to find your route has been removed from the Depiction. Please add a road network prior to finding a new route.");

                    return new BehaviorResult();
                }
                
                if (subscriber.Parent != null)
                {
                    var elements = new List<IElement>(subscriber.Parent.Children);

                    // With fewer than two children no route is built and the parent is not marked
                    // Blocked.
                    if (subscriber.Parent.Children.Length > 1)
                    {
                        var routeService = new FreeformRouteService();
                        routeService.BuildFreeformRoute(elements, subscriber.Parent);
                        subscriber.Parent.GetProperty("Blocked").Set(true, API.Enums.SetWeight.Behavior);
                    }
                }
            }
            else
            {
                FindNearestNode(roadGraph, subscriber);
            }

            if (subscriber.Parent != null)
            {
                subscriber.Parent.UpdateInteractions();
            }

            return new BehaviorResult();
        }

        private static void FindNearestNode(IWeightedGraph roadGraph, IElement element)
        {
            //Move the element snapping to the nearest road network location
            LatitudeLongitude nearestNode = roadGraph.FindNearestNode(element.Position());
            
            element.GetProperty("IsSetToNode").Set(true, API.Enums.SetWeight.Behavior);
            element.SetPosition(nearestNode);
            // This stored position is what the no-network branch reads back through
            // ".nodePosition" if the road network is later removed.
            element.GetProperty("nodePosition").Set(nearestNode, false, API.Enums.SetWeight.Interaction);
        }
    }
}
