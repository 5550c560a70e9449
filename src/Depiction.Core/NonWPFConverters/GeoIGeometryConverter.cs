/*
 * Converts between WPF geometries in canvas pixels and NetTopologySuite geometries in world
 * coordinates, with an IGeoConverter mapping between the two spaces. TurnWPFRectToIGeometry turns
 * a WPF rectangle into a polygon by parsing the rectangle's flattened path text into points. The
 * reverse direction builds either a PathGeometry of closed figures from a polygon, or a frozen
 * StreamGeometry picked by the geometry's type name. Every stream builder follows the same steps:
 * open a context, start a figure at the first coordinate of a ring or line, poly-line to the rest,
 * then close and freeze. Coordinates keep longitude in X and latitude in Y, except when no
 * converter is given.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using NetTopologySuite.Geometries;
using Point = System.Windows.Point;
using Geometry = System.Windows.Media.Geometry;
using LineSegment = System.Windows.Media.LineSegment;

namespace Depiction.Core.NonWPFConverters
{
    public static class GeoIGeometryConverter
    {
        /// <summary>
        /// Recovers the rectangle's corner points by formatting its flattened path as text and
        /// parsing it back, returning them in path order.
        /// </summary>
        private static List<Point> TurnRectGeometryIntoPointList(RectangleGeometry rectGeom)
        {
            PathGeometry pathGeometry = rectGeom.GetFlattenedPathGeometry();
            // The invariant culture keeps '.' as the decimal mark, so a comma in the text only
            // ever separates X from Y.
            string s = pathGeometry.ToString(CultureInfo.InvariantCulture);

            // Splitting on spaces and the path letters M, L and z leaves tokens such as "10,5",
            // which become Point(10, 5).
            string[] split = s.Split(new[] { ' ', 'M', 'z', 'L' });
            List<Point> pointList = new List<Point>();

            foreach (string point in split)
            {
                string[] pointSplit = point.Split(',');
                // Tokens without exactly one comma, such as empty strings between adjacent
                // separators, are skipped.
                if (pointSplit.Length == 2)
                {
                    pointList.Add(new Point(double.Parse(pointSplit[0], CultureInfo.InvariantCulture),
                                            double.Parse(pointSplit[1], CultureInfo.InvariantCulture)));
                }
            }

            return pointList;
        }

        /// <summary>
        /// Returns null for anything other than a RectangleGeometry. With a null pixelConverter the
        /// ring keeps raw canvas pixels as X and Y; otherwise each point is converted to world
        /// coordinates, with longitude as X and latitude as Y. Z is 0 in both cases.
        /// </summary>
        public static DepictionGeometry TurnWPFRectToIGeometry(Geometry geom, IGeoConverter pixelConverter)
        {
            GeometryFactory geometryFactory = new GeometryFactory();
            RectangleGeometry rectGeom = geom as RectangleGeometry;

            if (rectGeom == null)
            {
                return null;
            }
            List<Point> pointList = TurnRectGeometryIntoPointList(rectGeom);

            List<Coordinate> coordinateList = new List<Coordinate>();

            foreach (Point p in pointList)
            {
                // This will happen figuring out where the nodes in the AOI are
                if (pixelConverter == null)
                {
                    coordinateList.Add(new CoordinateZ(p.X, p.Y, 0));
                }
                else
                {
                    // This will happen when we go to figure out the georss line coordiantes 
                    LatitudeLongitude latLong = pixelConverter.GeoCanvasToWorld(p);
                    coordinateList.Add(new CoordinateZ(latLong.Longitude, latLong.Latitude, 0));
                }
            }

            // The polygon is built from this single ring, and the null argument gives it no holes.
            NetTopologySuite.Geometries.LinearRing linRing = geometryFactory.CreateLinearRing(coordinateList.ToArray());
            return new DepictionGeometry(geometryFactory.CreatePolygon(linRing, null));
        }

        /// <summary>
        /// Builds one closed PathFigure per polygon ring, the exterior first and then each interior
        /// ring, all in canvas coordinates. With PathGeometry's default EvenOdd fill rule, interior
        /// rings show as holes. Every point goes through pixelConverter, so it cannot be null here,
        /// unlike in TurnWPFRectToIGeometry.
        /// </summary>
        public static PathGeometry PolygonGeometryToPathGeometry(DepictionGeometry geometry, IGeoConverter pixelConverter)
        {
            PathGeometry pathGeometry = new PathGeometry();
            var figures = PolygonGeometryToFigure(geometry.Geometry, pixelConverter);
            foreach (PathFigure pf in figures)
            {
                pathGeometry.Figures.Add(pf);
            }
            return pathGeometry;
        }

        /// <summary>
        /// Returns null when the geometry is not a Polygon.
        /// </summary>
        private static PathFigure[] PolygonGeometryToFigure(NetTopologySuite.Geometries.Geometry geometry, IGeoConverter pixelConverter)
        {
            Polygon polygon = geometry as Polygon;
            if (polygon == null) return null;

            List<PathFigure> pathFigures = new List<PathFigure>();
            pathFigures.Add(LineStringToPathFigure(polygon.ExteriorRing, pixelConverter));
            foreach (var linearRing in polygon.InteriorRings)
            {
                pathFigures.Add(LineStringToPathFigure(linearRing, pixelConverter));
            }
            return pathFigures.ToArray();
        }

        /// <summary>
        /// The first coordinate becomes StartPoint and each later one a stroked LineSegment, and
        /// IsClosed draws the edge back to the start. A closed ring of five coordinates, whose last
        /// repeats the first, gives a start point and four segments, the last of which ends on the
        /// start point.
        /// </summary>
        private static PathFigure LineStringToPathFigure(LineString lineString, IGeoConverter pixelConverter)
        {
            PathFigure pathFigure = new PathFigure();
            bool first = true;
            foreach (Coordinate coordinate in lineString.Coordinates)
            {
                // Y is passed as latitude and X as longitude, matching how coordinates are stored.
                Point p = pixelConverter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y, coordinate.X));
                if (first)
                {
                    pathFigure.StartPoint = p;
                    first = false;
                }
                else
                {
                    pathFigure.Segments.Add(new LineSegment(p, true));
                }
            }
            pathFigure.IsClosed = true;
            return pathFigure;
        }

        /// <summary>
        /// Picks a builder by the NetTopologySuite geometry type name. Null or empty input, points,
        /// multipoints and any other type name all return null, so callers must handle a null
        /// result.
        /// </summary>
        public static StreamGeometry IGeometryToStreamGeometry(DepictionGeometry geometry, IGeoConverter pixelConverter)
        {
            if (geometry == null || geometry.IsEmpty)
            {
                return null;
            }
            switch (geometry.GeometryType)
            {
                case "Polygon":
                    return PolygonGeometryToStreamGeometry(geometry, pixelConverter);
                case "MultiPolygon":
                    return MultiPolygonGeometryToStreamGeometry(geometry, pixelConverter);
                case "LineString":
                    return LineStringGeometryToStreamGeometry(geometry, pixelConverter);
                case "MultiLineString":
                    return MultiLineStringGeometryToStreamGeometry(geometry, pixelConverter);
                case "Point":
                    return null;
                case "MultiPoint":
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Draws each polygon's shell and then its holes as separate filled figures in one
        /// geometry. first stays false until BeginFigure has run for the current ring, so each
        /// ring's opening coordinate starts a figure and the rest are queued for a single
        /// PolyLineTo. pointList is cleared after every ring so that no points carry into the next
        /// figure.
        /// </summary>
        private static StreamGeometry MultiPolygonGeometryToStreamGeometry(DepictionGeometry geometry, IGeoConverter converter)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            StreamGeometryContext sc = streamGeometry.Open();
            MultiPolygon multiPoly = (MultiPolygon)geometry.Geometry;
            NetTopologySuite.Geometries.Geometry[] polys = multiPoly.Geometries;
            List<Point> pointList = new List<Point>();
            bool first;
            foreach (Polygon p in polys)
            {
                // Reset for each polygon so that its shell starts a new figure.
                first = false;
                foreach (Coordinate coordinate in p.Shell.Coordinates)
                {
                    if (!first)
                    {
                        sc.BeginFigure(
                            converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y,
                                                                             coordinate.X)),
                            true /* is filled */, false /* is closed */);
                        first = true;
                    }
                    else
                    {
                        pointList.Add(converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y,
                                                                                       coordinate.X)));
                    }
                }
                sc.PolyLineTo(pointList, true /* is stroked */, true /* is smooth join */);
                pointList.Clear();

                // When Holes is null, only the shell is drawn.
                if (p.Holes != null)
                    foreach (LinearRing l in p.Holes)
                    {
                        first = false;
                        foreach (Coordinate coordinate in l.Coordinates)
                        {
                            if (!first)
                            {
                                sc.BeginFigure(
                                    converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y,
                                                                                     coordinate.X)),
                                    true /* is filled */, true /* is closed */);
                                first = true;
                            }
                            else
                            {
                                pointList.Add(
                                    converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y,
                                                                                     coordinate.X)));
                            }
                        }
                        sc.PolyLineTo(pointList, true, true);
                        pointList.Clear();

                    }
            }
            // The context must be closed before the geometry is used, and freezing makes it
            // read-only, so it can be shared across threads.
            sc.Close();
            streamGeometry.Freeze();
            return streamGeometry;
        }

        /// <summary>
        /// Builds a single polygon in the same way as the multipolygon builder. Under EvenOdd, a
        /// hole's area stays unfilled, because a point there lies inside two figures, an even
        /// count. For example, a shell of five coordinates gives BeginFigure at the first and
        /// PolyLineTo through the other four.
        /// </summary>
        private static StreamGeometry PolygonGeometryToStreamGeometry(
            DepictionGeometry geometry, IGeoConverter converter)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            streamGeometry.FillRule = FillRule.EvenOdd;
            StreamGeometryContext sc = streamGeometry.Open();

            Polygon polygonShape = (Polygon)geometry.Geometry;

            List<Point> pointList = new List<Point>();

            // External Ring
            bool first = false;
            foreach (Coordinate coordinate in polygonShape.Shell.Coordinates)
            {
                if (!first)
                {
                    sc.BeginFigure(
                        converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y,
                                                                         coordinate.X)),
                        true /* is filled */, true/* is closed */);
                    first = true;
                }
                else
                {
                    pointList.Add(converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y,
                                                                                   coordinate.X)));
                }
            }
            sc.PolyLineTo(pointList, true /* is stroked */, true /* is smooth join */);
            pointList.Clear();

            // Holes
            if (polygonShape.Holes != null)
                foreach (LinearRing l in polygonShape.Holes)
                {
                    // Reset for each hole so that its first coordinate starts a new figure.
                    first = false;

                    foreach (
                        Coordinate coordinate in l.Coordinates)
                    {
                        if (!first)
                        {
                            sc.BeginFigure(
                                converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y,
                                                                                 coordinate.X)),
                                true /* is filled */, false /* is closed */);
                            first = true;
                        }
                        else
                        {
                            pointList.Add(
                                converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y,
                                                                                 coordinate.X)));
                        }
                    }
                    sc.PolyLineTo(pointList, true, true);
                    pointList.Clear();
                }
            sc.Close();
            streamGeometry.Freeze();
            return streamGeometry;
        }

        /// <summary>
        /// Each line string becomes its own open, unfilled figure, so the result is stroked only. A
        /// line of n coordinates gives BeginFigure at the first and PolyLineTo through n−1 points,
        /// and the list is cleared after each line.
        /// </summary>
        private static StreamGeometry MultiLineStringGeometryToStreamGeometry(DepictionGeometry geometry,
                     IGeoConverter converter)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            StreamGeometryContext sc = streamGeometry.Open();
            MultiLineString multiLineString = (MultiLineString)geometry.Geometry;
            var lines = multiLineString.Geometries;
            List<Point> pointList = new List<Point>();
            bool first;
            foreach (LineString line in lines)
            {
                first = false;

                Coordinate[] coordinateList = line.Coordinates;

                foreach (Coordinate coordinate in coordinateList)
                {
                    Point tempPoint =
                        converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y,
                                                                         coordinate.X));
                    if (!first)
                    {
                        sc.BeginFigure(tempPoint, false /* is filled */, false /* is closed */);
                        first = true;
                    }
                    else
                    {
                        pointList.Add(tempPoint);
                    }
                }

                sc.PolyLineTo(pointList, true /* is stroked */, true /* is smooth join */);
                pointList.Clear();
            }
            sc.Close();
            streamGeometry.Freeze();
            return streamGeometry;
        }

        /// <summary>
        /// Draws one open, unfilled figure through every coordinate, read from
        /// DepictionGeometry.Coordinates. Only one figure is built, so pointList needs no clearing.
        /// </summary>
        private static StreamGeometry LineStringGeometryToStreamGeometry(DepictionGeometry geometry, IGeoConverter converter)
        {
            StreamGeometry streamGeometry = new StreamGeometry();
            streamGeometry.FillRule = FillRule.EvenOdd;
            StreamGeometryContext sc = streamGeometry.Open();

            Coordinate[] coordinates = geometry.Coordinates;

            List<Point> pointList = new List<Point>();

            bool first = false;

            foreach (Coordinate coordinate in coordinates)
            {
                if (!first)
                {
                    sc.BeginFigure(converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y, coordinate.X)), false, false);
                    first = true;
                }
                else
                {
                    pointList.Add(converter.WorldToGeoCanvas(new LatitudeLongitude(coordinate.Y, coordinate.X)));
                }
            }
            sc.PolyLineTo(pointList, true /* is stroked */, true /* is smooth join */);
            sc.Close();
            streamGeometry.Freeze();
            return streamGeometry;
        }
    }
}
