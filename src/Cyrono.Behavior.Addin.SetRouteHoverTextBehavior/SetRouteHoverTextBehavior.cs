/*
 * Writes a route element's hover text as its display name and length, with a note added when the
 * route is flagged blocked. Each run resolves the route (moving to its parent if it has one),
 * records it in a shared dictionary and hooks its deletion event so the record is dropped again.
 * When the user's measurement system changes, every recorded route has its hover text rewritten.
 * The length is the sum of its segment distances, always in the imperial-large scale.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Behavior.AddinView;
using Depiction.API.ExtensionMethods;
using NetTopologySuite.Geometries;

namespace Cyrono.Behavior.Addin.SetRouteHoverTextBehavior
{
    [AddIn("SetRouteHoverText", Version = "1.0.0")]
    public class SetRouteHoverTextBehavior : BehaviorAddinView
    {
        /// <summary>
        /// Used both for each segment distance and for the returned Distance, whatever the user's
        /// own setting is.
        /// </summary>
        private const MeasurementSystemAndScale DefaultMeasurementSystem = MeasurementSystemAndScale.ImperialLarge;

        /// <summary>
        /// Used as a set, with key and value the same route, so that membership can be checked
        /// before subscribing to OnDeleted.
        /// </summary>
        private readonly ThreadSafeDictionary<IElement, object> routes = new ThreadSafeDictionary<IElement, object>();
        /// <summary>
        /// Shared by all instances; of these two keys, only "Route" is read from the parameter bag
        /// in this class.
        /// </summary>
        private static readonly ParameterInfo[] parameters = new ParameterInfo[]
                                                                  {
                                                                      new ParameterInfo("DisplayName", typeof (string))
                                                                          {
                                                                              ParameterName = "Display Name", ParameterDescription = "The description for the object; the route length will be added to the end of this value"
                                                                          },
                                                                      new ParameterInfo("Route",
                                                                         typeof(IElement))
                                                                         {
                                                                             ParameterName = "Route", ParameterDescription = "The route object"
                                                                         }
                                                                  };

        public SetRouteHoverTextBehavior()
        {
            // Lets routes already seen by this instance be refreshed when the measurement system
            // changes.
            DepictionAccess.UserConfigurableProperties.MeasurementSystemChanged += UserConfigurableProperties_MeasurementSystemChanged;
        }

        public override ParameterInfo[] Parameters
        {
            get { return parameters; }
        }

        public override string FriendlyName
        {
            get { return "Set route hover text"; }
        }

        public override string Description
        {
            get { return "Set route hover text"; }
        }

        protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
        {
            IElement routeObj = (IElement)parameterBag["Route"];
            // A child element is replaced by its parent, one level only, so the parent is the
            // element tracked and labeled.
            if (routeObj.Parent != null)
            {
                routeObj = routeObj.Parent;
            }

            // Checking before adding keeps the deletion handler attached once per route, even when
            // the behavior runs many times for it.
            if (!routes.ContainsKey(routeObj))
            {
                routes.Add(routeObj, routeObj);
                routeObj.OnDeleted += Route_OnDeleted;
            }

            return SetHoverText(routeObj);
        }

        private void Route_OnDeleted(IDeleteable DeletedObject)
        {
            // The cast assumes the deleted object is the element that was registered in the
            // dictionary.
            routes.Remove((IElement) DeletedObject);
        }

        private BehaviorResult SetHoverText(IElement Route)
        {
            IProperty prop = Route.GetProperty("HoverText");
            // A route without a HoverText property is left unchanged, but an empty result is still
            // returned.
            if (prop == null)
            {
                return new BehaviorResult();
            }

            prop.IsHoverText = true;
            prop.Set(GetHoverText(Route), false, SetWeight.StronglyPreferred);

            return new BehaviorResult();
        }

        private string GetHoverText(IElement Route)
        {
            Distance length = GetRouteLength(Route.ZoneOfInfluence);
            // The inner Format builds the outer pattern from the precision setting; with precision
            // 2 it gives "{0}: {1:F2} {2}", so a name, a length such as 3.47, then the unit text.
            string hoverText = String.Format(String.Format("{{0}}: {{1:F{0}}} {{2}}", DepictionAccess.UserConfigurableProperties.Precision), Route.DisplayName(), length.Value, length.Units);
            IElement roadNetwork = DepictionAccess.Depiction.GetFirstElementByTag("RoadNetwork");
            // A blocked route gets one of two suffixes, depending on whether an element tagged
            // RoadNetwork exists.
            if (roadNetwork == null && Route.Query<bool>(".Blocked"))
            {
                hoverText += " (no road network available)";
            }
            else if (Route.Query<bool>(".Blocked"))
            {
                hoverText += " (cannot find unblocked path)";
            }

            return hoverText;
        }

        private void UserConfigurableProperties_MeasurementSystemChanged(object obj)
        {
            foreach (KeyValuePair<IElement, object> route in routes)
            {
                SetHoverText(route.Key);
            }
        }

        private Distance GetRouteLength(IZoneOfInfluence zoi)
        {
            double dist = 0;

            // An empty geometry, or one that is not a line string, yields a length of zero.
            if (!zoi.IsEmpty && zoi.GeometryType == GeometryType.LineString)
            {
                DepictionGeometry geometry = (DepictionGeometry)zoi.Geometry;
                // Y is taken as latitude and X as longitude.
                LatitudeLongitude previousPoint = new LatitudeLongitude(geometry.Coordinate.Y, geometry.Coordinate.X);
                Coordinate firstPoint = geometry.Coordinate;
                foreach (Coordinate point in geometry.Coordinates)
                {
                    // Skips the starting coordinate, which already seeded previousPoint; for
                    // points A, B, C the sum is AB plus BC.
                    if (point == firstPoint)
                        continue;

                    LatitudeLongitude nextPoint = new LatitudeLongitude(point.Y, point.X);
                    dist += previousPoint.DistanceTo(nextPoint, DefaultMeasurementSystem);
                    previousPoint = nextPoint;
                }
            }

            return new Distance(DefaultMeasurementSystem, dist);
        }
    }
}
