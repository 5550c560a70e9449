/*
 * Computes the area a flood reaches from an element's position and stores it as the element's zone
 * of influence. InternalDoBehavior converts the flood height to metres. UpdateZoneOfInfluence has
 * CreateCoverage copy the terrain cell for cell into a GarteTro coverage, adds the height to the
 * ground elevation at the element and asks the coverage for flood contours. It then builds a
 * polygon whose first ring is the outline and whose later rings are holes. The coverage is
 * disposed once the zone is set.
 */
using System;
using System.AddIn;
using System.Collections;
using System.Collections.Generic;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.Behavior.AddinView;
using NetTopologySuite.Geometries;
using Coverage=GarteTro.Coverage;
using GeometryFactory=NetTopologySuite.Geometries.GeometryFactory;
using CoordinateList=NetTopologySuite.Geometries.CoordinateList;
using Coordinate=NetTopologySuite.Geometries.Coordinate;

namespace Depiction.Behavior.Addin.SetFloodZoneOfInfluenceBehavior
{
    [AddIn("SimpleFlood", Version = "1.0.0")]
    public class SimpleFlood : BehaviorAddinView
    {
        /// <summary>
        /// InternalDoBehavior looks these up by their first argument, Terrain and FloodHeight, so
        /// the keys in the bag must match.
        /// </summary>
        private static readonly ParameterInfo[] parameters
            = new[]
                   {
                       new ParameterInfo("Terrain", typeof (ITerrain))
                           {
                               ParameterDescription = "Elevation Data",
                               ParameterName = "The elevation data to use when calculating the flood"
                           },
                        new ParameterInfo("FloodHeight", typeof (Distance))
                           {
                               ParameterDescription = "Indicates how many meters above sea level the flood will rise",
                               ParameterName = "Height above sea level"
                           }    
                   };

        public override ParameterInfo[] Parameters
        { get { return parameters; } }

        public override string FriendlyName
        {
            get { return "Calculate a flood"; }
        }

        public override string Description
        {
            get { return "Calculate a flood"; }
        }

        protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
        {
            // The height is read and converted before the checks, so a missing key or a value that
            // is not a Distance throws even when the position is invalid.
            Distance FloodHeight = (Distance)parameterBag["FloodHeight"];
            double MetersAboveSeaLevel = FloodHeight.GetValue(MeasurementSystemAndScale.Metric);
            // A negative height or an unusable position returns a default result and leaves the
            // zone as it was.
            if (subscriber.Position() == null || !subscriber.Position().IsValid() || MetersAboveSeaLevel < 0)
                return new BehaviorResult();

            ITerrain terrain = parameterBag["Terrain"] as ITerrain;
            UpdateZoneOfInfluence(subscriber, terrain, MetersAboveSeaLevel);

            BehaviorResult result = new BehaviorResult();
            result.SubscriberHasChanged = true;
            return result;            
        }

        private static void UpdateZoneOfInfluence(IElement Flood, ITerrain terrain, double MetersAboveSeaLevel)
        {
            Coverage data = CreateCoverage(terrain);

            GeometryFactory factory = new GeometryFactory();

            double lat = Flood.Position().Latitude;
            double lon = Flood.Position().Longitude;

            // The flood level is absolute: the ground elevation at the element plus the given
            // height, so ground at 12 m with 3 m gives 15.
            float elevation = data.GetClosestElevationValue(lon, lat);
            double FloodHeight = elevation + MetersAboveSeaLevel;
            // A level at or below zero is raised to a tiny positive number; ground at -5 m with 2
            // m gives -3, which becomes 0.0000000001.
            if (FloodHeight <= 0)
               FloodHeight = .0000000001;

            ArrayList arr = new ArrayList();
            // The buffer is 1.1 grid resolutions, converted to coverage pixels by
            // ConvertDistanceToPixels before it is handed to FloodContours.
            double bufferInDegrees = 1.1*terrain.GetGridResolution();
            double bufferInPixels = ConvertDistanceToPixels(data, bufferInDegrees);

            data.FloodContours(lon, lat, FloodHeight, bufferInPixels, arr);

            // ConvertToPolygon receives the element's longitude and latitude here; when it returns
            // null, the zone is left unchanged.
            List<LatitudeLongitude>[] points = GeoProcessor.ConvertToPolygon(arr, lon, lat, 0);
            if (points != null)
            {
                LinearRing linearRing = null;
                List<LinearRing> linearRings = new List<LinearRing>();
                for (int contour = 0; contour < points.Length; contour++)
                {
                    // The first contour becomes the outer ring, and each later one becomes a hole.
                    if (contour == 0)
                    {
                        List<LatitudeLongitude> contourPoints = points[contour];
                        CoordinateList cl = new CoordinateList();
                        foreach (LatitudeLongitude p in contourPoints)
                            cl.Add(new Coordinate(p.Longitude, p.Latitude));
                        linearRing = factory.CreateLinearRing(cl.ToArray());
                    }
                    else
                    {
                        CoordinateList cl = new CoordinateList();
                        foreach (LatitudeLongitude p in points[contour])
                            cl.Add(new Coordinate(p.Longitude, p.Latitude));
                        linearRings.Add(factory.CreateLinearRing(cl.ToArray()));
                    }
                }

                Geometry polygon = factory.CreatePolygon(linearRing, linearRings.ToArray());

                if(!polygon.IsEmpty)
                {
                    polygon =
                        polygon.Buffer(.000001);//this is needed since ST_Union seems to be to restrictive and cuts off polygons during visualization
                }

                // The clear, the colours and the geometry are set under the zone's lock, so code
                // that locks the same zone sees them as one change.
                lock (Flood.ZoneOfInfluence)
                {
                    Flood.ClearZoneOfInfluence();
                    Flood.ZoneOfInfluence.FillColor = Flood.FillColor();
                    Flood.ZoneOfInfluence.StrokeColor = Flood.StrokeColor();
                    Flood.ZoneOfInfluence.SetGeometry(polygon);
                }
            }
            // The coverage is disposed after the zone update, and also when no polygon was built.
            data.Dispose();
        }

        /// <summary>
        /// Unlike the line-of-sight behaviour, this copies the terrain grid without resampling,
        /// cell x, y to pixel x, y, all under the terrain's lock.
        /// </summary>
        private static Coverage CreateCoverage(ITerrain terrain)
        {
            Coverage data = new Coverage();
            double minLat, maxLat, minLon, maxLon;
            LatitudeLongitude topLeft, bottomRight;
            lock (terrain)
            {
                topLeft = terrain.GetTopLeftPosition();
                bottomRight = terrain.GetBottomRightPosition();
                minLat = bottomRight.Latitude;
                maxLat = topLeft.Latitude;
                minLon = bottomRight.Longitude;
                maxLon = topLeft.Longitude;
                bool success = data.Create(minLat, maxLat, minLon, maxLon, terrain.GetGridWidthInPixels(),
                                           terrain.GetGridHeightInPixels(), terrain.IsFloatMode(), 0, "", 0);
                // When Create fails, the user is notified and the unfilled coverage is still
                // returned to UpdateZoneOfInfluence.
                if (success)
                {
                    for (int x = 0; x < terrain.GetGridWidthInPixels(); x++)
                    {
                        for (int y = 0; y < terrain.GetGridHeightInPixels(); y++)
                        {
                            float value = terrain.GetValueAtGridCoordinate(x, y);
                            data.SetElevationValue(x, y, value);
                        }
                    }
                }
                else
                {
                    DepictionAccess.NotificationService.SendNotification(
                        "Flood behavior could not compute...system possibly low on memory", 30);
                }
            }

            return data;
        }

        /// <summary>
        /// Uses the same scaling as GetRadiusInPixels in LineOfSightArc: the distance times the
        /// pixel diagonal, divided by the metric distance between opposite corners. A value of 1.1
        /// on a 1000 by 1000 grid whose corners are 14142 m apart gives about 0.11 pixels.
        /// </summary>
        private static double ConvertDistanceToPixels(Coverage data, double radius)
        {
            int width = data.GetWidthInPixels();
            int height = data.GetHeightInPixels();

            double pixelDiagonalDistance = Math.Sqrt( width*width + height*height);

            ArrayList arr = new ArrayList();
            data.GetCorners(arr, true);
            LatitudeLongitude upperRight = new LatitudeLongitude((double) arr[1], (double) arr[0]);
            LatitudeLongitude lowerLeft = new LatitudeLongitude((double) arr[3], (double) arr[2]);
            double diagonalDistance = upperRight.DistanceTo(lowerLeft, MeasurementSystemAndScale.Metric);

            // bigger pixelDiagonalDistance is the bigger the buffer in pixels becomes relative to the meters passed in
            double bufferInPixels = ((radius * pixelDiagonalDistance) / diagonalDistance);

            return bufferInPixels;
        }
    }
}
