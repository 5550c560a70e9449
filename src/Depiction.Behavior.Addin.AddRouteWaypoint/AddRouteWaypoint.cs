/*
 * When the behavior runs with Shift as the only modifier held, it inserts a new waypoint into the
 * subscribing route. The waypoint goes between the two consecutive child waypoints whose
 * connecting path lies nearest the last mouse-up location. For routes with a "Freeform" property,
 * each leg is a straight line between the two child positions. For other routes, each leg is the
 * road path from the route finder of the first element tagged "RoadNetwork". Every exit returns an
 * empty BehaviorResult.
 */
namespace Depiction.Behavior.Addin.AddRouteWaypoint
{
    using Depiction.API;
    using Depiction.API.ExtensionMethods;
    using Depiction.API.Interface;
    using Depiction.API.ValueObject;
    using Depiction.Behavior.AddinView;
    using NetTopologySuite.Geometries;
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// A behavior that adds a waypoint to a route at the clicked location.
    /// </summary>
    [AddIn("AddRouteWaypoint", Version = "1.0.0")]
    public class AddRouteWaypoint : BehaviorAddinView
    {
        /// <summary>
        /// The parameters to be displayed in the UI.
        /// </summary>
        public override ParameterInfo[] Parameters
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The friendly name that is displayed in the UI
        /// </summary>
        public override string FriendlyName
        {
            get
            {
                return "Add route waypoint";
            }
        }

        /// <summary>
        /// A description that is displayed in the UI.
        /// </summary>
        public override string Description
        {
            get
            {
                return "Adds a waypoint to a route at the clicked location.";
            }
        }

        /// <summary>
        /// Run this behavior.
        /// </summary>
        /// <param name="subscriber">An element that this behavior has a subscription to, and which triggered the behavioral event.</param>
        /// <param name="parameterBag">Contains the parameters for this behavior.</param>
        /// <returns>A BehaviorResult with a status and MessageText</returns>
        protected override BehaviorResult InternalDoBehavior(IElement subscriber,
                                                             Dictionary<string, object> parameterBag)
        {
            // Equality requires Shift alone, so Shift combined with Ctrl or Alt does nothing.
            if (Keyboard.Modifiers == ModifierKeys.Shift) {
                var isFreeform = subscriber.HasProperty("Freeform");

                var roadsElement = DepictionAccess.Depiction.GetFirstElementByTag("RoadNetwork");
                var roadGraph = roadsElement != null ? roadsElement.GetProperty("RoadGraph").Value as IWeightedGraph : null;

                // Freeform routes need no road graph, but road-following legs cannot be built
                // without one.
                if (roadGraph == null && !isFreeform) {
                    return new BehaviorResult();
                }

                // With fewer than two children there is no leg to split.
                if (subscriber.Children.Length < 2) {
                    return new BehaviorResult();
                }

                var children = new List<IElement>(subscriber.Children);

                var closestIndex = 0;
                // Starting value that a leg's distance must fall below to be chosen.
                var closestDistance = 10000.0;

                // With n children there are n-1 legs, from child i to child i+1; for example, 4
                // children give legs 0–1, 1–2 and 2–3.
                for (var i = 0; i < children.Count - 1; i++) {
                    DepictionGeometry geometry;

                    if (isFreeform) {
                        // Coordinate takes longitude as X and latitude as Y.
                        var line = new Coordinate[] {
                            new Coordinate(children[i].Query<LatitudeLongitude>(".Position").Longitude, children[i].Query<LatitudeLongitude>(".Position").Latitude),
                            new Coordinate(children[i + 1].Query<LatitudeLongitude>(".Position").Longitude, children[i + 1].Query<LatitudeLongitude>(".Position").Latitude)
                        };
                        geometry = new DepictionGeometry(new GeometryFactory().CreateLineString(line));
                    }
                    else {
                        var nodes = new List<LatitudeLongitude>();

                        // Road legs are measured between the children's ".nodePosition" values,
                        // not their ".Position".
                        nodes.Add(children[i].Query<LatitudeLongitude>(".nodePosition"));
                        nodes.Add(children[i + 1].Query<LatitudeLongitude>(".nodePosition"));

                        bool partOfOtherNetwork;
                        // The returned partOfOtherNetwork flag is not used.
                        var route = roadGraph.RouteFinder.FindRoute(nodes, out partOfOtherNetwork);

                        var routeCoordinates = new List<Coordinate>();

                        foreach (var point in route) {
                            routeCoordinates.Add(new Coordinate(point.Longitude, point.Latitude));
                        }

                        geometry = new DepictionGeometry(new GeometryFactory().CreateLineString(routeCoordinates.ToArray()));
                    }

                    var clickPoint = new DepictionGeometry(new GeometryFactory()

                        .CreatePoint(new Coordinate(DepictionAccess.LastMouseUpLatLon.Longitude, DepictionAccess.LastMouseUpLatLon.Latitude)));

                    double distance;

                    // Strict less-than means a tie keeps the earlier leg.
                    if ((distance = geometry.Distance(clickPoint)) < closestDistance) {
                        closestDistance = distance;
                        closestIndex = i;
                    }
                }

                // If no leg came in under the starting value, nothing is inserted.
                if (closestDistance == 10000.0) {
                    return new BehaviorResult();
                }

                IElement newPoint;

                // The new element's kind matches the route type, freeform or road-following.
                if (isFreeform) {
                    newPoint = DepictionAccess.Librarian.CreateElement("Depiction.Plugin.FreeformRouteWaypoint");
                }
                else {
                    newPoint = DepictionAccess.Librarian.CreateElement("Depiction.Plugin.RouteWaypoint");
                }

                newPoint.AddProperty(DepictionAccess.PropertyFactory.CreateProperty("IconSize", "IconSize", 24.0, null, null, false, false));

                // Index closestIndex + 1 places the new waypoint between the nearest leg's two
                // ends; for example, if leg 1 (children 1 and 2) is nearest, the waypoint becomes
                // child 2.
                subscriber.InsertChild(closestIndex + 1, newPoint);
                // Runs after InsertChild, which this line relies on to give newPoint a Parent.
                newPoint.ElementType = newPoint.Parent.ElementType;

                // The waypoint is placed at the clicked location, not snapped onto the leg.
                newPoint.SetPosition(DepictionAccess.LastMouseUpLatLon);
            }

            return new BehaviorResult();
        }
    }
}
