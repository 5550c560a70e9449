/*
 * A route drawn without a road network: straight legs from waypoint to waypoint, in their order.
 */
using System.Collections.Generic;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using NetTopologySuite.Geometries;

namespace Depiction.API.Service
{
    public class FreeformRouteService
    {
        /// <summary>
        /// Sets the route's zone of influence to the line through the waypoints' positions; fewer
        /// than two placed waypoints leave it as it is.
        /// </summary>
        public void BuildFreeformRoute(List<IElement> waypoints, IElement route)
        {
            var coordinates = new List<Coordinate>();
            foreach (var waypoint in waypoints)
            {
                var position = waypoint.Position();
                if (position != null) coordinates.Add(new Coordinate(position.Longitude, position.Latitude));
            }
            if (coordinates.Count < 2) return;

            lock (route.ZoneOfInfluence)
            {
                route.ClearZoneOfInfluence();
                route.ZoneOfInfluence.SetGeometry(new GeometryFactory().CreateLineString(coordinates.ToArray()));
                route.ZoneOfInfluence.StrokeColor = route.StrokeColor();
            }
        }
    }
}
