/*
 * Builds lists of offset points for simple outlines around an origin, and turns such a list into a
 * polygon zone of influence for an element. Each offset is translated from the element's position
 * into latitude and longitude, and the result is built into a polygon and stored in the element's
 * zone. The element's colors are then copied onto that zone. For partial sweeps, the arc and
 * ellipse lists start and end at the origin, so the outline closes as a wedge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Depiction.API.Interface;
using Depiction.API.ExtensionMethods;
using System.Windows;

using Depiction.API.ValueObject;
using Depiction.API.Enums;
using static Depiction.API.DepictionAccess;


namespace Depiction.API.Service
{
    /// <summary>
    /// Get assistance from VisualizationService if you are a developer who wishes to create your own Visualization in C#.
    /// </summary>
    public class VisualizationService
    {
        /// <summary>
        /// Generate a Zone of Influence for an element from a <see cref="Point"/> collection.
        /// </summary>
        /// <param name="element">Element whose Zone of Influence will be set to the resultant Polygon calculated from pointList.</param>
        /// <param name="pointList">Point collection that represents screen coordinates of a polygon vertex array</param>
        public static void GeneratePolygonZOIFromPointList(IElement element, List<Point> pointList)
        {
            // At least two points are required. A null or one-point list throws before the zone of
            // influence is touched.
            if (pointList == null || pointList.Count <= 1)
                throw new Exception("Cannot generate polygon from empty point list.");
            if (element.Position() == null || !element.Position().IsValid())
                throw new Exception(
                    "Cannot generate polygon when element's position is missing or invalid.");

            // The zone object is locked while it is cleared and rebuilt, so other code that locks
            // the same object never sees it half-built.
            lock (element.ZoneOfInfluence)
            {
                element.ClearZoneOfInfluence();

                var factory = new NetTopologySuite.Geometries.GeometryFactory();
                
                var coordList = new NetTopologySuite.Geometries.CoordinateList();

                foreach (Point p in pointList)
                {
                    // The origin is rebuilt from the element's position for every point, so each
                    // offset is measured from the element and not from the previous point.
                    var origin = new LatitudeLongitude(
                        element.Position().Latitude, element.Position().Longitude);

                    // Offsets are read in the user's configured measurement system and scale. Y is
                    // passed negated, so list points with positive Y move the opposite way to the
                    // translation's positive second direction.
                    LatitudeLongitude pointInLatLon = origin.TranslatePosition(
                        p.X, -p.Y, DepictionAccess.UserConfigurableProperties.MeasurementSystemAndScale);
                    // Coordinates are stored as (longitude, latitude), which is the X-then-Y order
                    // the geometry library uses.
                    coordList.Add(new NetTopologySuite.Geometries.Coordinate(pointInLatLon.Longitude, pointInLatLon.Latitude));
                }

                // The ring is built straight from the translated points, so the caller's list must
                // already be closed, with its last point equal to its first. The octagon and
                // rectangle helpers return lists in that form.
                NetTopologySuite.Geometries.LinearRing LinearRing = factory.CreateLinearRing(coordList.ToArray());
                NetTopologySuite.Geometries.Polygon poly = factory.CreatePolygon(LinearRing, null);

                element.ZoneOfInfluence.SetGeometry(poly);
            }

            element.ZoneOfInfluence.FillColor = element.FillColor();
            element.ZoneOfInfluence.StrokeColor = element.StrokeColor();
        }

        public static List<Point> CreateCircle(double radius)
        {
            return CreateArc(radius, 0, 360);
        }

        public static List<Point> CreateEllipse(double a, double b, int centered)
        {
            return CreateEllipse(a, b, centered, 0, 360);
        }

        /// <summary>
        /// Both axes are halved, so a and b are full axis lengths. A non-zero centered value shifts
        /// the ellipse along X by c = sqrt(a² − b²), which puts one focus on the origin. For
        /// example, a = 10 and b = 6 halve to 5 and 3, so c = 4, and with centered &gt; 0 the foci
        /// sit at x = 0 and x = 8.
        /// </summary>
        public static List<Point> CreateEllipse(double a, double b, int centered, int startAngle, int stopAngle)
        {
            a /= 2;
            b /= 2;
            double c = 0.0;
            if (centered != 0)
            {
                c = Math.Sqrt(a * a - b * b); //distance between two foci
                if (centered < 0)
                {
                    c *= -1.0;
                }
            }

            var pointList = new List<Point>();

            // A partial sweep starts at the origin and also ends there, which closes the outline
            // as a wedge.
            if (Math.Abs(startAngle - stopAngle) < 360)
                pointList.Add(new Point(0, 0));

            // The step is the integer sweep divided by 19, with a minimum of 1 degree. For
            // example, 0 to 360 steps by 18 and gives points at 0, 18, …, 342.
            for (int theta = startAngle; theta < stopAngle;
                theta += Math.Max(1, (int)Math.Abs(startAngle - stopAngle) / 19))
            {
                double thetaRadians = (Math.PI * theta) / 180.0;
                double point_sine = Math.Sin(thetaRadians);
                double point_cosine = Math.Cos(thetaRadians);

                double x = c + a * point_cosine;
                double y = b * point_sine;

                pointList.Add(new Point(x, y));
            }

            // The end point is added separately because the loop stops before stopAngle. Taking it
            // mod 360 makes a full sweep end at angle 0, matching the first point.
            double stopRadians = (Math.PI * (stopAngle % 360)) / 180.0;
            pointList.Add(new Point(c + a * Math.Cos(stopRadians), b * Math.Sin(stopRadians)));
            if (Math.Abs(startAngle - stopAngle) < 360)
                pointList.Add(new Point(0, 0));

            return pointList;
        }


        /// <summary>
        /// creates a circular arc of a specific radius given
        /// </summary>
        /// <param name="rad">the radius used to draw the arc</param>
        /// <param name="startAngle">the start angle of the arc</param>
        /// <param name="stopAngle">the ending angle of the arc</param>
        /// <returns>the points representing the arc</returns>
        /// <remarks>
        /// NOTE: screen 0,0 is top left, counterwise
        /// </remarks>        
        public static List<Point> CreateArc(double rad, double startAngle, double stopAngle)
        {
            var pointList = new List<Point>();
            bool moveCenter = false;

            // For sweeps under 360 degrees the origin is added first and last, so the arc becomes
            // a closed pie slice.
            if ((stopAngle - startAngle) < 360)
            {
                pointList.Add(new Point(0, 0));
                moveCenter = true;
            }

            // With reversed angles the sweep is negative, so the returned list holds only the
            // origin.
            if (startAngle > stopAngle)
            {
                NotificationService.SendNotification("Cannot create an arc whose start orientation is greater than its end orientation.");
                return pointList;
            }

            // The step is a nineteenth of the sweep, giving about 20 points. For example, 0 to 90
            // steps by about 4.74 degrees. Floating-point accumulation decides whether the last
            // step lands exactly on stopAngle.
            for (double theta = startAngle; theta <= stopAngle;
                theta += (stopAngle - startAngle) / 19.0)
            {
                // Subtracting 90 makes angle 0 point to negative Y, which is up on a screen whose
                // origin is top left. With radius 10, theta 0 gives (0, −10) and theta 90 gives
                // (10, 0), so angles run clockwise on screen.
                double thetaRadians = (Math.PI * (theta - 90)) / 180.0;
                double point_sine = Math.Sin(thetaRadians);
                double point_cosine = Math.Cos(thetaRadians);

                double x = rad * point_cosine;
                double y = rad * point_sine;

                pointList.Add(new Point(x, y));
                // Equal angles give a step of zero, so the loop stops after emitting its single
                // point.
                if (stopAngle == startAngle) break;
            }

            if (moveCenter)
            {
                pointList.Add(new Point(0, 0));
            }

            return pointList;
        }


        /// <summary>
        /// The eight vertices lie on a square of half-side radius with the corners cut at radius/2,
        /// and the first vertex is repeated at the end to close the ring.
        /// </summary>
        public static List<Point> CreateOctagon(double radius)
        {
            var pointList = new List<Point>();

            pointList.AddRange(new[]
            {
            	new Point(-(radius/2), radius),
            	new Point(radius/2, radius),
            	new Point(radius, radius/2),
            	new Point(radius, -(radius/2)),
            	new Point(radius/2, -radius),
            	new Point(-radius/2, -radius),
            	new Point(-radius, -radius/2),
            	new Point(-radius, radius/2),
            	new Point(-(radius/2), radius)
            });

            return pointList;
        }

        /// <summary>
        /// GeneratePolygonZOIFromPointList rejects a one-point list like this one.
        /// </summary>
        public static List<Point> CreatePoint()
        {
            var pointList = new List<Point>();

            pointList.AddRange(new[]
            {
                new Point(0,0)
            });

            return pointList;
        }

        /// <summary>
        /// The rectangle is centered on the origin, and its first corner is repeated to close it.
        /// For example, height 4 and width 6 give corners at (±3, ±2).
        /// </summary>
        public static List<Point> CreateRectangle(double height, double width)
        {
            var pointList = new List<Point>();

            pointList.AddRange(new[]
            {
            	new Point(-(width/2), height/2),
            	new Point(width/2, height/2),
            	new Point(width/2, -(height/2)),
            	new Point(-(width/2), -(height/2)),
            	new Point(-(width/2), height/2)
            });

            return pointList;
        }
    }
}
