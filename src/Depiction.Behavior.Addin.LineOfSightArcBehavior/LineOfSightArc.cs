/*
 * Computes the area visible from an element within an arc and stores it as the element's zone of
 * influence. InternalDoBehavior reads the terrain, distances and angles from the parameter bag,
 * converts the distances to metres and the angles to an arc start and end. CreateCoverage then
 * copies the terrain into a resampled GarteTro coverage. UpdateZoneOfInfluence converts the range
 * to pixels with GetRadiusInPixels, asks the coverage for line-of-sight contours and turns them
 * into a polygon: the first ring is the outline and later rings are holes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.AddIn;

using Depiction.API.Enums;
using Depiction.API.Rule;
using Depiction.API.ValueObject;
using Depiction.API.Interface;
using Depiction.API.ExtensionMethods;
using Depiction.API;
using Depiction.API.Service;
using GarteTro;

using NetTopologySuite.Geometries;
using NetTopologySuite.Algorithm;
using NetTopologySuite.Operation.Union;
using NetTopologySuite.Operation.Buffer;
using NetTopologySuite.Operation.Polygonize;
using Depiction.Behavior.AddinView;

namespace Depiction.Behavior.Addin.LineOfSightArcBehavior
{
    [AddIn("LineOfSightArc", Version = "1.0.0")]
    public class LineOfSightArc : BehaviorAddinView
    {
        /// <summary>
        /// The first argument of each ParameterInfo is the key InternalDoBehavior looks up in the
        /// bag. A missing key makes the dictionary indexer throw, and Orientation and Width must
        /// arrive as boxed doubles for the casts to succeed.
        /// </summary>
        static readonly ParameterInfo[] parameters = new ParameterInfo[]{
             new ParameterInfo("Terrain",typeof(ITerrain))
                  {ParameterDescription="Elevation Data",
                   ParameterName="The elevation data to use when calculating the flood"},
            new ParameterInfo("Range", typeof (Distance))
                  {ParameterDescription = "Distance to cover for line of sight",
                   ParameterName="Range distance"},
             new ParameterInfo("Height",typeof(Distance))
                  {ParameterDescription = "Height from which to evaluate line of sight",
                   ParameterName = "Height"},
              new ParameterInfo("Orientation",typeof(double))
               {
                     ParameterName = "Orientation",
                     ParameterDescription = "The new orientation angle for the line of sight arc",
                     ValidationRules = new IValidationRule[]{new DataTypeValidationRule(typeof(double),"The new orientation value must be a number")}
               },
                 new ParameterInfo("Width",typeof(double))
               {
                   ParameterName = "Width",
                   ParameterDescription = "The new angle width for the line of sight arc",
                    ValidationRules = new IValidationRule[]{new DataTypeValidationRule(typeof(double),"The new angle width value must be a number")}
               },
               new ParameterInfo("Resolution", typeof (Distance))
                  {ParameterDescription = "Sampling interval at which to evaluate line of sight",
                   ParameterName="Resolution"},
               new ParameterInfo("HeightTolerance",typeof(Distance))
                  {ParameterDescription = "Height tolerance that accounts for elevation data accuracy",
                   ParameterName = "Height Tolerance"}
          };
        public override ParameterInfo[] Parameters
        {
            get
            {
                return parameters;
            }
        }

        public override string FriendlyName
        {
            get
            {
                return "Create line of sight arc polygon";
            }
        }

        public override string Description
        {
            get
            {
                return "Create line of sight arc polygon";
            }
        }


        protected override BehaviorResult InternalDoBehavior(IElement subscriber, System.Collections.Generic.Dictionary<string, object> parameterBag)
        {
            // Without a valid position nothing is computed, and a default result comes back
            // without SubscriberHasChanged being set.
            if (subscriber.Position() == null || !subscriber.Position().IsValid())
            {
                return new BehaviorResult();
            }
            // The as cast gives null when the bag entry is not an ITerrain.
            Depiction.API.Interface.ITerrain terrain = parameterBag["Terrain"] as Depiction.API.Interface.ITerrain;
            Distance range = (Distance)parameterBag["Range"];
            Distance height = (Distance)parameterBag["Height"];
            // Orientation is turned into an angle by subtracting it from 90. For example,
            // orientation 90 with width 60 gives angle 0, start -30 and end 30, and the check
            // below moves start to 330.
            double angle = 90.0 - ((double)parameterBag["Orientation"]);
            double start = angle - (double)parameterBag["Width"] / 2;
            double end = angle + (double)parameterBag["Width"] / 2;
            // Each bound is folded once into the 0 to 360 range; orientation 0 with width 90 gives
            // 45 and 135, which need no change.
            if (start < 0)
                start += 360;
            if (end < 0)
                end += 360;
            if (end > 360)
                end -= 360;
            Distance samplingInterval = (Distance)parameterBag["Resolution"];
            Distance heightTolerance = (Distance)parameterBag["HeightTolerance"];
            // All four distances are taken in metric units before they reach the coverage.
            double radius = range.GetValue(MeasurementSystemAndScale.Metric);
            double heightInMeters = height.GetValue(MeasurementSystemAndScale.Metric);
            double resolutionInMeters = samplingInterval.GetValue(MeasurementSystemAndScale.Metric);
            double heightToleranceInMeters = heightTolerance.GetValue(MeasurementSystemAndScale.Metric);
            // Warns the user before the possibly long computation starts.
            DepictionAccess.NotificationService.SendNotification(string.Format("{0} calculations for large ranges may take many minutes...", subscriber.TypeDisplayName), 30);

            GarteTro.Coverage elevationData = CreateCoverage(subscriber, terrain, resolutionInMeters);

            // The subscriber is passed twice: once for its display name in messages and once as
            // the element whose zone is rebuilt.
            UpdateZoneOfInfluence(subscriber, elevationData, subscriber, radius, heightInMeters, heightToleranceInMeters, start, end);

            // The coverage is released only after the zone has been rebuilt from it.
            elevationData.Dispose();

            BehaviorResult result = new BehaviorResult();
            result.SubscriberHasChanged = true;
            return result;
        }

        private static void UpdateZoneOfInfluence(IElement subscriber, Coverage elevationData, IElement LOSObject, double radius, double height, double heightTolerance,
            double startAngle, double stopAngle)
        {
            // The zone is cleared before the elevation check, so an element placed where elevation
            // is unknown ends up with no zone at all.
            LOSObject.ClearZoneOfInfluence();

            GeometryFactory fact = new GeometryFactory();

            double currentLatitude = LOSObject.Position().Latitude;
            double currentLongitude = LOSObject.Position().Longitude;
            double currentElevation = elevationData.GetClosestElevationValue(currentLongitude, currentLatitude);
            // Double.Equals treats NaN as equal to NaN, unlike the == operator, so this test does
            // detect an unknown elevation.
            if (currentElevation.Equals(Double.NaN))
            {
                DepictionAccess.NotificationService.SendNotification(
                    string.Format("{0} has been placed at a location of unknown elevation value. Please place it where there is elevation and try again.",
                        subscriber.TypeDisplayName));
                return;
            }

            // now we create the polygon from the contours data
            System.Collections.ArrayList visibleAreas = new System.Collections.ArrayList();
            // From here on, radius is in coverage pixels rather than metres.
            radius = GetRadiusInPixels(elevationData, radius);
            // The contours are written into visibleAreas, limited to the arc between the computed
            // start and end angles.
            elevationData.LineOfSightContours(currentLongitude, currentLatitude, height, radius, heightTolerance, visibleAreas, startAngle, stopAngle);

            List<LatitudeLongitude>[] detailedLOSPolygon = GeoProcessor.ConvertToPolygon(visibleAreas, -1000d, -1000d, 0d);

            if (visibleAreas != null && detailedLOSPolygon != null)
            {
                // Holding the zone's lock makes the clear, the colours and the new geometry appear
                // as one change to other code that locks the same zone.
                lock (LOSObject.ZoneOfInfluence)
                {
                    LOSObject.ClearZoneOfInfluence();

                    //create the exact LOS shape
                    LinearRing shell = null;
                    List<LinearRing> holes = new List<LinearRing>();
                    for (int i = 0; i < detailedLOSPolygon.Length; i++)
                    {
                        // The first ring from ConvertToPolygon becomes the outer shell, and every
                        // later ring becomes a hole in it.
                        if (i == 0)
                        {
                            List<LatitudeLongitude> ring = detailedLOSPolygon[i];
                            CoordinateList pts = new CoordinateList();
                            foreach (LatitudeLongitude point in ring)
                                pts.Add(new Coordinate(point.Longitude, point.Latitude));
                            shell = fact.CreateLinearRing(pts.ToArray());
                        }
                        else
                        {
                            CoordinateList pts = new CoordinateList();
                            foreach (LatitudeLongitude point in detailedLOSPolygon[i])
                                pts.Add(new Coordinate(point.Longitude, point.Latitude));
                            holes.Add(fact.CreateLinearRing(pts.ToArray()));
                        }
                    }

                    // With one ring the polygon has no holes; with three rings it has a shell and
                    // two holes.
                    Geometry exactLOS = fact.CreatePolygon(shell, holes.ToArray());

                    //set zone of influence to symbol
                    LOSObject.ZoneOfInfluence.FillColor = LOSObject.FillColor();
                    LOSObject.ZoneOfInfluence.StrokeColor = LOSObject.StrokeColor();
                    LOSObject.ZoneOfInfluence.SetGeometry(exactLOS);
                }
            }
        }

        /// <summary>
        /// Divides the pixel diagonal by the metric distance between opposite corners to get pixels
        /// per metre. For a 1000 by 1000 grid whose corners lie 14142 m apart, the pixel diagonal
        /// is about 1414, so a 5000 m radius becomes about 500 pixels.
        /// </summary>
        private static double GetRadiusInPixels(Coverage data, double radius)
        {
            int width = data.GetWidthInPixels();
            int height = data.GetHeightInPixels();

            double maxDistInPixels = Math.Sqrt(width * width + height * height);
            // calculate geographic distance between points (left/top and right/bottom)
            ArrayList bbox = new ArrayList();
            // Elements 1 and 0 of the corner list build the upper-right corner, and elements 3 and
            // 2 build the lower-left one.
            data.GetCorners(bbox, true);
            LatitudeLongitude upperRight = new LatitudeLongitude((double)bbox[1], (double)bbox[0]);
            LatitudeLongitude lowerLeft = new LatitudeLongitude((double)bbox[3], (double)bbox[2]);

            double diagonalDistance = upperRight.DistanceTo(lowerLeft, MeasurementSystemAndScale.Metric);

            // this gives the radius in pixels
            double inPixels = (radius * maxDistInPixels) / diagonalDistance;
            return inPixels;
        }

        /// <summary>
        /// Create a temporary GarteTro.Coverage filling it with data
        /// </summary>
        /// <param name="subscriber"></param>
        /// <param name="terrain"></param>
        /// <param name="samplingInterval"></param>
        /// <returns></returns>
        private static Coverage CreateCoverage(IElement subscriber, ITerrain terrain, double samplingInterval)
        {
            // The coverage is returned whether or not filling succeeds, so the caller gets an
            // object to use and dispose either way.
            Coverage data = new Coverage();
            // The whole copy happens under the terrain's lock, so other code that locks the same
            // terrain waits until the size, corner and value reads are done.
            lock (terrain)
            {
                //get the geographical area of the elevation data
                int gridHeight = terrain.GetGridHeightInPixels();
                int gridWidth = terrain.GetGridWidthInPixels();
                LatitudeLongitude topLeftPosition = terrain.GetTopLeftPosition();
                LatitudeLongitude bottomRightPosition = terrain.GetBottomRightPosition();

                double bottom = bottomRightPosition.Latitude;
                double top = topLeftPosition.Latitude;
                double right = bottomRightPosition.Longitude;
                double left = topLeftPosition.Longitude;

                //create Coverage
                bool success = data.Create(bottom, top, right, left, terrain.GetGridWidthInPixels(), terrain.GetGridHeightInPixels(),
                    terrain.IsFloatMode(), -32768f, "", 0);
                // Only after a successful Create is the grid resampled to the sampling interval
                // and filled; the value ResampleElevationGrid returns is the scale the loop uses
                // to map pixels back to terrain cells.
                if (success)
                {
                    //resample coverage
                    double vscale = data.ResampleElevationGrid(samplingInterval);

                    //fill it with data
                    for (int x = 0; x < data.GetWidthInPixels(); x++)
                    {
                        for (int y = 0; y < data.GetHeightInPixels(); y++)
                        {
                            // Each coverage pixel reads the terrain cell at its coordinate divided
                            // by the scale, truncated and clamped to the last column or row; with
                            // a scale of 2, pixel 9 reads cell 4.
                            int u = (int)((double)x / vscale);
                            if (u >= gridWidth)
                                u = gridWidth - 1;
                            int v = (int)((double)y / vscale);
                            if (v >= gridHeight)
                                v = gridHeight - 1;
                            float e = terrain.GetValueAtGridCoordinate(u, v);
                            data.SetElevationValue(x, y, e);
                        }
                    }
                }
                else
                {
                    // On failure the coverage comes back without elevation values, and the user is
                    // told memory may be short.
                    DepictionAccess.NotificationService.SendNotification(string.Format("{0} failed; system might be low on memory.", subscriber.TypeDisplayName), 30);
                }
            }

            return data;
        }
    }
}
