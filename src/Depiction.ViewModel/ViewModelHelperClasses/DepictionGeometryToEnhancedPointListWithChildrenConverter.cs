/*
 * Converts between NetTopologySuite geometries wrapped in DepictionGeometry and lists of canvas
 * point outlines, and turns those outlines into a frozen WPF StreamGeometry for drawing. The two
 * public dispatchers choose a private converter by geometry type name. World positions go to the
 * canvas through IGeoConverter.WorldToGeoCanvas and come back through GeoCanvasToWorld, with NTS X
 * as longitude and Y as latitude in both directions. A polygon becomes one list whose Outline is
 * the shell and whose Children are the holes, while a line string becomes one open Line list.
 * CreateGeometryFromEnhancedPointListWithChildren then draws each outline and each hole as its own
 * figure.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using NetTopologySuite.Geometries;
using Point = System.Windows.Point;
using Geometry = NetTopologySuite.Geometries.Geometry;

namespace Depiction.ViewModel.ViewModelHelperClasses
{
    public partial class DepictionGeometryToEnhancedPointListWithChildrenConverter
    {
        /// <summary>
        /// Converts the given Geometry to an EnhancedPointListWithChildren.
        /// </summary>
        /// <param name="geometry">The geometry to convert.</param>
        /// <param name="pixelConverter">The converter from world to canvas coordinates.</param>
        public static List<EnhancedPointListWithChildren> IGeometryToEnhancedPointListWithChildren(DepictionGeometry geometry, IGeoConverter pixelConverter)
        {
            // Null or empty input yields null rather than an empty list;
            // CreateGeometryFromEnhancedPointListWithChildren accepts that null and returns an
            // empty geometry.
            if (geometry == null || geometry.IsEmpty)
                return null;

            // The switch matches type name strings exactly, so Point, MultiPoint and any other
            // name all produce null and nothing is drawn for them.
            switch (geometry.GeometryType)
            {
                case "Polygon":
                    return PolygonGeometryToPointCollectionlist(geometry, pixelConverter);

                case "MultiPolygon":
                    return MultiPolygonGeometryToPointCollectionList(geometry, pixelConverter);

                case "LineString":
                    return LineStringGeometryPointCollectionList(geometry, pixelConverter);

                case "MultiLineString":
                    return MultiLineStringGeometryToPointCollectionList(geometry, pixelConverter);

                case "Point":
                    return null;

                case "MultiPoint":
                    return null;

                default:
                    return null;
            }
        }



        /// <summary>
        /// Converts the given List of PointCollections into the DepictionGeometry of type Geometry Type
        /// </summary>
        /// <param name="drawnPoints">The point lists to convert.</param>
        /// <param name="geomType">The geometry type to create.</param>
        /// <param name="geoToPixelConverter">The converter from canvas to world coordinates.</param>
        public static DepictionGeometry EnhancedPointListWithChildrenListToIGeometry(List<EnhancedPointListWithChildren> drawnPoints, string geomType, IGeoConverter geoToPixelConverter)
        {
            // Convert the Points based off the geom type to each of the various geoms
            switch (geomType)
            {
                // Polygon and LineString use only the first entry of drawnPoints and return null
                // for an empty list, while MultiPolygon turns every entry into a part.
                case "Polygon":
                    return PointCollectionListToPolygonGeometry(drawnPoints, geoToPixelConverter);

                case "MultiPolygon":
                    return PointCollectionListToMultiPolygonGeometry(drawnPoints, geoToPixelConverter);

                case "LineString":
                    return PointCollectionListToLineStringGeometry(drawnPoints, geoToPixelConverter);

                case "MultiLineString":
                    return PointCollectionListToMultiLineStringGeometry(drawnPoints, geoToPixelConverter);

                // Point types and unknown names give null, matching the forward direction.
                case "Point":
                    return null;

                case "MultiPoint":
                    return null;

                default:
                    return null;
            }
        }






        private static List<EnhancedPointListWithChildren> PolygonGeometryToPointCollectionlist(DepictionGeometry geometry, IGeoConverter converter)
        {
            // The cast assumes the wrapped geometry really is a Polygon; anything else throws
            // InvalidCastException. The result is a one-element list.
            Polygon poly = (Polygon)geometry.Geometry;
            List<EnhancedPointListWithChildren> pointColls = new List<EnhancedPointListWithChildren>();
            pointColls.Add(ConvertIPolygonToEnhancedPointListWithChildren(poly, converter));
            return pointColls;
        }

        private static List<EnhancedPointListWithChildren> MultiPolygonGeometryToPointCollectionList(DepictionGeometry geometry, IGeoConverter converter)
        {
            List<EnhancedPointListWithChildren> pointCollCollections = new List<EnhancedPointListWithChildren>();
            // IMultiPoly -> IPolygons
            Geometry[] polys = ((MultiPolygon)geometry.Geometry).Geometries;

            // Each member polygon becomes its own entry in member order, so a MultiPolygon with
            // three parts yields three shell lists, each carrying its own holes.
            foreach (Geometry poly in polys)
            {
                Polygon iPoly = (Polygon)poly;
                EnhancedPointListWithChildren pointColls = ConvertIPolygonToEnhancedPointListWithChildren(iPoly, converter);
                pointCollCollections.Add(pointColls);
            }
            return pointCollCollections;
        }

        private static List<EnhancedPointListWithChildren> LineStringGeometryPointCollectionList(DepictionGeometry geometry, IGeoConverter converter)
        {
            // All coordinates of the line, in order, become one open list.
            Coordinate[] coords = geometry.Coordinates;

            List<EnhancedPointListWithChildren> pointCollList = new List<EnhancedPointListWithChildren>();
            pointCollList.Add(ICoordinatesToEnhancedPointListWithChildren(coords, converter));
            return pointCollList;
        }

        private static EnhancedPointListWithChildren ICoordinatesToEnhancedPointListWithChildren(IEnumerable<Coordinate> coordinates, IGeoConverter converter)
        {
            EnhancedPointListWithChildren pointCollection = new EnhancedPointListWithChildren();

            // The flags are set inside the loop, but for an empty coordinate set they keep their
            // defaults, which are also not closed and Line, since Line is the first enum value.
            foreach (Coordinate coord in coordinates)
            {
                // Example: a coordinate with X=10 and Y=50 is passed as latitude 50, longitude 10.
                Point location = converter.WorldToGeoCanvas(new LatitudeLongitude(coord.Y, coord.X));
                pointCollection.Outline.Add(location);
                pointCollection.IsClosed = false;
                pointCollection.TypeOfPointList = PointListType.Line;
            }

            return pointCollection;
        }

        #region EnhancedPointListWithChildren To Geometry methods

        /// <summary>
        /// An NTS ring repeats its first coordinate at its end, so an n-sided shell gives an
        /// Outline of n+1 points. Keeping that repeat lets the reverse conversion build a closed
        /// LinearRing again.
        /// </summary>
        private static EnhancedPointListWithChildren ConvertIPolygonToEnhancedPointListWithChildren(Polygon inpoly, IGeoConverter converter)
        {
            // Convert the Shell of the polygon into canvas points
            Coordinate[] coords = inpoly.Shell.Coordinates;
            EnhancedPointListWithChildren pc = new EnhancedPointListWithChildren();

            foreach (Coordinate coord in coords)
            {
                Point p = converter.WorldToGeoCanvas(new LatitudeLongitude(coord.Y, coord.X));
                pc.Outline.Add(p);
            }
            // Shell is a closed polygon by fiat
            pc.IsClosed = true;
            // This is the INPolygon's shell
            pc.TypeOfPointList = PointListType.Shell;

            // Add the holes if any
            if (inpoly.Holes != null)
            {
                // Each hole becomes a child list typed Hole, in ring order, with its points
                // converted the same way as the shell.
                foreach (LinearRing ring in inpoly.Holes)
                {
                    EnhancedPointList pointInnerPolys = new EnhancedPointList();
                    foreach (Coordinate coord in ring.Coordinates)
                    {
                        pointInnerPolys.Outline.Add(converter.WorldToGeoCanvas(new LatitudeLongitude(coord.Y, coord.X)));
                    }
                    // IsClosed is taken from the ring itself rather than forced to true as it is
                    // for the shell.
                    pointInnerPolys.IsClosed = ring.IsClosed;
                    pointInnerPolys.TypeOfPointList = PointListType.Hole;
                    pc.Children.Add(pointInnerPolys);
                }
            }

            return pc;
        }





        private static DepictionGeometry PointCollectionListToMultiLineStringGeometry(List<EnhancedPointListWithChildren> points, IGeoConverter converter)
        {
            GeometryFactory geomFactory = new GeometryFactory();

            // Build a List of ILineStrings
            List<LineString> listLines = new List<LineString>();
            // Each outline becomes one LineString in input order; Children are not read, since
            // lines have no holes.
            foreach (EnhancedPointListWithChildren pc in points)
            {
                List<Coordinate> coords = PointCollectionToICoordinatesList(pc, converter);
                LineString line = geomFactory.CreateLineString(coords.ToArray());
                listLines.Add(line);
            }
            return new DepictionGeometry(geomFactory.CreateMultiLineString(listLines.ToArray()));
        }

        private static DepictionGeometry PointCollectionListToLineStringGeometry(List<EnhancedPointListWithChildren> points, IGeoConverter converter)
        {
            // Build a Linestring Geometry
            GeometryFactory geomFactory = new GeometryFactory();

            // Stays null when points is empty; the loop bound i < 1 means any lists after the
            // first are ignored.
            DepictionGeometry line = null;
            // Should be only one point list
            for (int i = 0; i < points.Count && i < 1; i++)
            {

                List<Coordinate> coords = PointCollectionToICoordinatesList(points[i], converter);
                line = new DepictionGeometry(geomFactory.CreateLineString(coords.ToArray()));
            }
            return line;
        }

        private static DepictionGeometry PointCollectionListToMultiPolygonGeometry(List<EnhancedPointListWithChildren> points,
            IGeoConverter converter)
        {
            GeometryFactory geomFactory = new GeometryFactory();

            // Build a List of IPolygons
            List<Polygon> polyList = new List<Polygon>();
            // Each entry becomes one polygon with its holes, so n entries give an n-part
            // MultiPolygon.
            foreach (EnhancedPointListWithChildren pc in points)
            {
                polyList.Add(PointCollectionListToConvertIPolygon(pc, converter));
            }
            // stick the IPolygons into a MultiPolygon 
            // => always safe because one polygon is a multipoly but no necesaarily vice versa
            return new DepictionGeometry(geomFactory.CreateMultiPolygon(polyList.ToArray()));
        }

        private static DepictionGeometry PointCollectionListToPolygonGeometry(List<EnhancedPointListWithChildren> points, IGeoConverter converter)
        {
            // Same rule as the line string case: null for an empty list, and only the first entry
            // is used.
            DepictionGeometry poly = null;
            // Should be only one point list
            for (int i = 0; i < points.Count && i < 1; i++)
            {
                poly = new DepictionGeometry(PointCollectionListToConvertIPolygon(points[i], converter));
            }
            return poly;
        }


        /// <summary>
        /// Only Outline is read, and Children are not converted here. The result holds one NTS
        /// coordinate per canvas point, in the same order.
        /// </summary>
        private static List<Coordinate> PointCollectionToICoordinatesList(EnhancedPointListWithChildren pixelPoints, IGeoConverter converter)
        {
            // Build up the Coordinates of the line
            List<Coordinate> coords = new List<Coordinate>();

            // get each point, convert it from particle to map to world lat long to an NTS coordinate
            foreach (Point pt in pixelPoints.Outline)
            {
                LatitudeLongitude loc = converter.GeoCanvasToWorld(pt);
                // Longitude goes to X and latitude to Y, the inverse of the forward conversion.
                Coordinate coord = new Coordinate(loc.Longitude, loc.Latitude);
                coords.Add(coord);
            }
            return coords;
        }

        /// <summary>
        /// Builds the shell from Outline and one hole ring per child. Each point list must be
        /// closed, with its first point repeated last, and have at least four points, because NTS
        /// CreateLinearRing rejects other input with an exception.
        /// </summary>
        private static Polygon PointCollectionListToConvertIPolygon(EnhancedPointListWithChildren pixelPoints, IGeoConverter converter)
        {
            GeometryFactory geomFactory = new GeometryFactory();

            // Build up the Coordinates for the Shell of the Polygon
            List<Coordinate> coords = new List<Coordinate>();

            // get each point, convert it from particle to map to world lat long to an NTS coordinate
            foreach (Point pt in pixelPoints.Outline)
            {
                LatitudeLongitude loc = converter.GeoCanvasToWorld(pt);
                Coordinate coord = new Coordinate(loc.Longitude, loc.Latitude);
                coords.Add(coord);
            }

            // This is the Shell of the Polygon
            LinearRing linearRing = geomFactory.CreateLinearRing(coords.ToArray());

            // Now build up the LinearRings of the Holes
            List<LinearRing> innerPolysRings = new List<LinearRing>();
            // Every child is treated as a hole, whatever its TypeOfPointList says.
            foreach (EnhancedPointList p in pixelPoints.Children)
            {
                List<Coordinate> innerCoords = new List<Coordinate>();
                foreach (Point pt in p.Outline)
                {
                    LatitudeLongitude loc = converter.GeoCanvasToWorld(pt);
                    Coordinate coord = new Coordinate(loc.Longitude, loc.Latitude);
                    innerCoords.Add(coord);
                }
                innerPolysRings.Add(geomFactory.CreateLinearRing(innerCoords.ToArray()));
            }

            // Holes are passed in child order.
            return geomFactory.CreatePolygon(linearRing, innerPolysRings.ToArray());
        }


        #endregion EnhancedPointListWithChildren To Geometry ends

        #region Points to Outline methods

        /// <summary>
        /// Converts given list of Points to stream geometry.
        /// </summary>
        /// <param name="zoiPixelPointCollectionList">The zoi pixel point collection list.</param>
        public static StreamGeometry CreateGeometryFromEnhancedPointListWithChildren(List<EnhancedPointListWithChildren> zoiPixelPointCollectionList)
        {
            // Open returns the drawing context. Figures only become part of the geometry once
            // Close is called, and Freeze must come after Close.
            var streamGeometry = new StreamGeometry();
            StreamGeometryContext sgc = streamGeometry.Open();

            // A null list still gets a closed, frozen, empty geometry, so callers always receive a
            // usable result.
            if (zoiPixelPointCollectionList == null)
            {
                sgc.Close();
                streamGeometry.Freeze();
                return streamGeometry;
            }

            // Foreach to deal with multiPolygon 
            // This method deals with 1..N Figures
            foreach (EnhancedPointListWithChildren pWithChild in zoiPixelPointCollectionList)
            {
                // isFirst stays false until a figure has been started. The first point of an
                // outline begins a figure, and each later point adds a stroked, smoothly joined
                // segment; an empty outline adds no figure.
                bool isFirst = false;
                var isClosed = pWithChild.IsClosed;
                // IsFilled is never set by the conversions in this class, so unless a caller sets
                // it, the figure stays unfilled.
                var isFilled = pWithChild.IsFilled;

                foreach (Point point in pWithChild.Outline)
                {
                    if (!isFirst)
                    {
                        sgc.BeginFigure(point, isFilled, isClosed);
                        isFirst = true;
                    }
                    else
                    {
                        sgc.LineTo(point, true /* stroked */, true /* smooth join */);
                    }
                }

                // This Is needed so we can get the properties at the level of the outline coords and the holes
                List<EnhancedPointList> innerPolys = pWithChild.Children;

                // Each hole is drawn as a separate figure in the same geometry. With
                // StreamGeometry's default EvenOdd fill rule, a filled shell with a filled hole
                // inside it leaves the hole area empty, because a point inside both is crossed
                // twice and so counts as outside.
                foreach (EnhancedPointList inner in innerPolys)
                {
                    bool firstHoley = false;
                    var isInnerClosed = inner.IsClosed;
                    var isInnerFilled = inner.IsFilled;

                    foreach (Point point in inner.Outline)
                    {
                        if (!firstHoley)
                        {
                            sgc.BeginFigure(point, isInnerFilled, isInnerClosed);
                            firstHoley = true;
                        }
                        else
                        {
                            sgc.LineTo(point, true /* stroked */, true /* smooth join */);
                        }
                    }
                }
            }

            sgc.Close();
            // Freezing makes the geometry read-only, which lets it be used from threads other than
            // the one that built it.
            streamGeometry.Freeze();

            return streamGeometry;
        }

        #endregion Point to Outline methods ends

    }
}
