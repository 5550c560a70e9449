using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Depiction.API.ExtensionMethods;
using Depiction.API.ValueObject;
using Enums = Depiction.API.Enums;
using NetTopologySuite.Geometries;
using Coordinate = NetTopologySuite.Geometries.Coordinate;
using Depiction.API.Enums;


namespace Depiction.API.Service
{
    // MetersToDecimalDegrees converts meters to degree arc distance (useful for naming grid cells with coordinates)

    public static class GeoProcessor
    {
        #region Side-effect functions

        public static double MetersToDecimalDegrees(double lon, double lat, double offset)
        {
            var seedPos = new ValueObject.LatitudeLongitude(lat, lon);
            var newPos = seedPos.TranslatePosition(0, offset, Enums.MeasurementSystemAndScale.Metric);
            return Math.Abs(newPos.Latitude - seedPos.Latitude);
        }

        public static bool IsPolygonSimple(ArrayList vertices)
        {
            var precBase = new NetTopologySuite.Geometries.PrecisionModel();

            var factory = new GeometryFactory(precBase, 32767);

            {
                var coordsArray = new Coordinate[vertices.Count];
                for (int i = 0; i < vertices.Count; i++)
                {
                    var coord = (PointF)vertices[i];
                    coordsArray[i] = new Coordinate(coord.X, coord.Y);
                }

                var coordSeq = new NetTopologySuite.Geometries.Implementation.CoordinateArraySequence(coordsArray);
                
                var ring = new LinearRing(coordSeq, factory);
                
                var geom = new DepictionGeometry(new Polygon(ring));

                return geom.IsSimple;
            }
        }

        public static List<List<PointF>> ConvertContoursToPolygonWithHoles(IList cList, double seedLon, double seedLat,
                                                                           double tolerance)
        {
            // if there is no seed, seedLon and seedLat are both -1000

            bool hasSeed = true;

            if (seedLon == seedLat && seedLon == -1000)
            {
                hasSeed = false;
            }
            
            // a floating precision model is used, a fixed one did not work right

            var precBase = new NetTopologySuite.Geometries.PrecisionModel();

            var factory = new GeometryFactory(precBase, 32767);

            DepictionGeometry tol = null;
            if (tolerance > 0) tol = CreateGridCellPolygon(factory, seedLon, seedLat, tolerance);

            var seedPoint = new DepictionGeometry(new NetTopologySuite.Geometries.Point(seedLon, seedLat));
            var polygonList = new List<DepictionGeometry>();
            
            int maxPolySize = 1000000;
            
            var oldList = new List<DepictionGeometry>();

            for (int k = 0; k < cList.Count; k++)
            {
                var Points = (ArrayList) cList[k];

                if (hasSeed && maxPolySize < Points.Count)
                {
                    continue;
                }

                if (Points.Count <= 3) //if it can't define a triangle or more right away
                {
                    continue;
                }


                // In GisSharp NTS, coordinates for polygons must create a linear ring.

                // close the shape
                if (((PointF)Points[0]).X != ((PointF)Points[Points.Count - 1]).X ||
                    ((PointF)Points[0]).Y != ((PointF)Points[Points.Count - 1]).Y)
                {
                    Points.Add(new PointF(((PointF)Points[0]).X, ((PointF)Points[0]).Y));
                }

                var coordsArray = new Coordinate[Points.Count];
                for (int j = 0; j < Points.Count; j++)
                {
                    var coord = (PointF)Points[j];
                    coordsArray[j] = new Coordinate(coord.X, coord.Y);
                }

                var coordSeq = new NetTopologySuite.Geometries.Implementation.CoordinateArraySequence(coordsArray);
                
                var ring = new LinearRing(coordSeq, factory);

                var poly = new DepictionGeometry(new Polygon(ring));

                if (!poly.IsSimple)
                {
                    continue;
                }
                else
                {
                    oldList.Add(poly);
                }

                bool isMaxPoly;

                if (tolerance > 0)
                {
                    isMaxPoly = poly.Intersects(tol);
                }
                else
                {
                    isMaxPoly = poly.Contains(seedPoint); // if this is the correct one
                }

                if (!hasSeed)
                {
                    isMaxPoly = true;
                }

                if (isMaxPoly)
                {
                    maxPolySize = Points.Count;

                    polygonList.Add(poly);
                }
            }

            // Check for donuts

            if (polygonList.Count > 0)
            {
                for (int i = 0; i < oldList.Count; i++)
                {
                    if (!polygonList.Contains(oldList[i]))
                    {
                        if (oldList[i].Within(polygonList[0]))
                        {
                            polygonList.Add(oldList[i]);
                        }
                    }
                }
            }

            var outlineData = new List<List<PointF>>();

            for (int j = 0; j < polygonList.Count; j++)
            {
                var poly = polygonList[j];

                var polyShape = new List<PointF>();
                var coords = poly.Coordinates;
                
                if (coords == null)
                {
                    // this occurs when when we have a point and only 2 contours
                }
                else if (coords.Length > 3) //make sure not to add null geometry
                {
                    for (int i = 0; i < coords.Length; i++)
                    {
                        polyShape.Add(new PointF((float)coords[i].X, (float)coords[i].Y));
                    }

                    outlineData.Add(polyShape);
                }
            }

            return outlineData;
        }

        #endregion


        public static List<LatitudeLongitude>[] ConvertToPolygon(ArrayList list, double seedLon, double seedLat, double tolerance)
        {
            var verts = ConvertContoursToPolygonWithHoles(list, seedLon, seedLat, tolerance);
          
            var returnList = new List<LatitudeLongitude>[verts.Count];
            for (int vCount = 0; vCount < verts.Count; vCount++)
            {
                returnList[vCount] = new List<LatitudeLongitude>();
                var outer = verts[vCount];
                for (int i = 0; i < outer.Count; i++)
                {
                    var loc = outer[i];
                    returnList[vCount].Add(new LatitudeLongitude(loc.Y, loc.X));
                }
            }

            return returnList;
        }

        /// <summary>
        /// Returns true if the first and last coordinates of the list are the same.
        /// </summary>
        /// <param name="list">the coordinates to check</param>
        public static bool IsCoordinateListClosed(List<LatitudeLongitude> list)
        {
            if (list == null || list.Count == 0) return false;
            if (list[0].Latitude == list[list.Count - 1].Latitude && list[0].Longitude == list[list.Count - 1].Longitude) return true;
            return false;
        }

        /// <summary>
        /// Creates a square polygon that is centered at lat,lon and whose sides are spacing meters
        /// </summary>
        /// <param name="factory">factory that will create the polygon</param>
        /// <param name="lon">center of the square, longitude</param>
        /// <param name="lat">center of the square, latitude</param>
        /// <param name="spacing">dimension of the square, in meters</param>
        /// <returns> the newly created square polygon</returns>
        public static DepictionGeometry CreateGridCellPolygon(GeometryFactory factory, 
            double lon, double lat, double spacing)
        {            
            List<NetTopologySuite.Geometries.Coordinate> coords = new List<NetTopologySuite.Geometries.Coordinate>();
              
            //sw 
            LatitudeLongitude center = new LatitudeLongitude(lat, lon);
            LatitudeLongitude current = center.TranslateTo(-90, spacing / 2.0, Enums.MeasurementSystemAndScale.Metric);
            current = current.TranslateTo(0, spacing / 2.0, Enums.MeasurementSystemAndScale.Metric);
            coords.Add(new Coordinate(current.Longitude, current.Latitude));

            //nw 
            current = current.TranslateTo(90, spacing, Enums.MeasurementSystemAndScale.Metric);
            coords.Add(new Coordinate(current.Longitude, current.Latitude));

            //ne 
            current = current.TranslateTo(180, spacing, Enums.MeasurementSystemAndScale.Metric);
            coords.Add(new Coordinate(current.Longitude, current.Latitude));   
            
            //se   
            current = current.TranslateTo(-90, spacing, Enums.MeasurementSystemAndScale.Metric);
            coords.Add(new Coordinate(current.Longitude, current.Latitude));   
            
            coords.Add(coords[0]); //closing the polygon

            LinearRing ring = new LinearRing(coords.ToArray());
            return new DepictionGeometry(factory.CreatePolygon(ring, null));
        }

        /// <summary>
        /// Used by grid to make a special tolerance relative to a resolution polygon <see cref="CreateGridCellPolygon(NetTopologySuite.Geometries.GeometryFactory,double,double,double)"/>
        /// </summary>
        /// <param name="factory">factory that will create the polygon</param>
        /// <param name="lon">longitude that will hold the bottom left corner</param>
        /// <param name="lat">latitude that will hold the bottom left corner</param>
        /// <param name="spacing">dimension of the square, in meters</param>
        public static Polygon CreateGridCellPolygonSW(GeometryFactory factory,
            double lon, double lat, double spacing)
        {            
            List<NetTopologySuite.Geometries.Coordinate> coords = new List<NetTopologySuite.Geometries.Coordinate>();
              
            LatitudeLongitude center = new LatitudeLongitude(lat, lon);
            LatitudeLongitude current = center.TranslateTo(0, spacing, Enums.MeasurementSystemAndScale.Metric);
            coords.Add(new Coordinate(current.Longitude, current.Latitude));

            //nw 
            current = current.TranslateTo(90, spacing, Enums.MeasurementSystemAndScale.Metric);
            coords.Add(new Coordinate(current.Longitude, current.Latitude));

            //ne 
            current = current.TranslateTo(180, spacing, Enums.MeasurementSystemAndScale.Metric);
            coords.Add(new Coordinate(current.Longitude, current.Latitude));   
            
            //se   
            current = current.TranslateTo(-90, spacing, Enums.MeasurementSystemAndScale.Metric);
            coords.Add(new Coordinate(current.Longitude, current.Latitude));   
            
            coords.Add(coords[0]); //closing the polygon

            LinearRing ring = new LinearRing(coords.ToArray());
            return factory.CreatePolygon(ring, null);
        }
    }
}
