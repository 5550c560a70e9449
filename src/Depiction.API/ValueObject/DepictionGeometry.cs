/*
 * Wraps a NetTopologySuite geometry whose X is longitude and whose Y is latitude, and passes
 * spatial tests, measurements and envelope queries through to it. The constructors either build a
 * closed rectangle polygon from two corners or take a given geometry, putting an empty point in
 * place of null, so the wrapped geometry is set once construction finishes. Intersects goes
 * through DepictionAccess.SpatialOps instead of the wrapped geometry. Translation rebuilds
 * polygons, points and line strings by shifting each coordinate with LatitudeLongitude addition,
 * and returns a new wrapper built from new coordinates.
 */
using System;
using System.Collections.Generic;
using Depiction.API.Interface;
using NetTopologySuite.Geometries;
using NetTopologySuite.Algorithm;

namespace Depiction.API.ValueObject
{
    public class DepictionGeometry : IDepictionSpatialData
    {
        /// <summary>
        /// Shared by all instances to build the rectangle ring and translated rings.
        /// </summary>
        private static readonly GeometryFactory geometryFactory = new GeometryFactory();
        private Geometry geometry;

        public DepictionGeometry(LatitudeLongitude topLeft, LatitudeLongitude bottomRight)
        {
            // A LinearRing must be closed, so the fifth point repeats the first; corners go
            // top-left, top-right, bottom-right, bottom-left. Example: topLeft (lat 10, lon 20)
            // and bottomRight (lat 5, lon 30) give (20,10), (30,10), (30,5), (20,5), (20,10).
            Coordinate[] coordinates = new Coordinate[5]
                                           {
                                               new Coordinate(topLeft.Longitude, topLeft.Latitude),
                                               new Coordinate(bottomRight.Longitude, topLeft.Latitude),
                                               new Coordinate(bottomRight.Longitude, bottomRight.Latitude),
                                               new Coordinate(topLeft.Longitude, bottomRight.Latitude),
                                               new Coordinate(topLeft.Longitude, topLeft.Latitude)
                                           };
            LinearRing ring = geometryFactory.CreateLinearRing(coordinates);
            // Null for the holes makes a polygon with no interior rings.
            InitializeFromGeometry(geometryFactory.CreatePolygon(ring, null));
        }

        public DepictionGeometry(Geometry geometry) { InitializeFromGeometry(geometry); }

        private void InitializeFromGeometry(Geometry aGeometry)
        {
            // A null input becomes an empty point, so members that read geometry do not throw
            // NullReferenceException.
            if (aGeometry != null) geometry = aGeometry;
            else
            {
                GeometryFactory geometryFactory = new GeometryFactory();
                geometry = geometryFactory.CreatePoint((Coordinate)null);
            }
        }

        public Boolean Intersects(IDepictionSpatialData g) { return DepictionAccess.SpatialOps.Intersects(this, g); }

        /// <summary>
        /// Wraps the envelope geometry in a new instance. For a degenerate shape such as a single
        /// point, the envelope may not be a polygon.
        /// </summary>
        public DepictionGeometry BoundingBox { get { return new DepictionGeometry(geometry.Envelope); } }

        public Geometry Intersection(DepictionGeometry other) { return geometry.Intersection(other.Geometry); }

        public Boolean EqualsExact(Geometry other) { return geometry.EqualsExact(other); }

        public Geometry Geometry { get { return geometry; } }

        public Boolean Within(DepictionGeometry g) { return geometry.Within(g.Geometry); }

        public Boolean Contains(DepictionGeometry g) { return geometry.Contains(g.Geometry); }

        public Boolean Covers(Geometry g) { return geometry.Covers(g); }

        public Boolean Crosses(Geometry g) { return geometry.Crosses(g); }

        public Boolean Overlaps(Geometry g) { return geometry.Overlaps(g); }

        public Boolean Touches(Geometry g) { return geometry.Touches(g); }

        public Boolean Disjoint(Geometry g) { return geometry.Disjoint(g); }

        public Double Distance(Geometry g) { return geometry.Distance(g); }

        public Double Distance(DepictionGeometry g) { return geometry.Distance(g.Geometry); }

        #region Geometry overrides

        public String GeometryType { get { return geometry.GeometryType; } }

        public Double Area { get { return geometry.Area; } }

        public Double Length { get { return geometry.Length; } }

        public Int32 NumGeometries { get { return geometry.NumGeometries; } }

        public Int32 NumPoints { get { return geometry.NumPoints; } }

        public Geometry Boundary { get { return geometry.Boundary; } }

        public Coordinate Coordinate { get { return geometry.Coordinate; } }

        public override Boolean Equals(Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            DepictionGeometry G = obj as DepictionGeometry;
            if (ReferenceEquals(null, G)) return false;
            // A wrapper with no geometry is never equal to another, even one that also has none.
            if (ReferenceEquals(null, Geometry)) return false;
            if (ReferenceEquals(null, G.Geometry)) return false;
            // Topological equality counts rings with the same shape as equal, even when they start
            // at a different vertex or run in the opposite direction.
            if (Geometry != null && G.Geometry != null) return Geometry.EqualsTopologically(G.Geometry);
            return true;
        }

        public Coordinate[] Coordinates { get { return geometry.Coordinates; } }

        public Geometry Envelope { get { return geometry.Envelope; } }

        public Envelope EnvelopeInternal { get { return geometry.EnvelopeInternal; } }

        public Boolean IsEmpty { get { return geometry.IsEmpty; } }

        public Boolean IsSimple { get { return geometry.IsSimple; } }

        public Boolean IsValid { get { return geometry.IsValid; } }

        public override Int32 GetHashCode() { return geometry != null ? geometry.GetHashCode() : 0; }

        public DepictionGeometry TranslateGeometry(LatitudeLongitude moveDelta)
        {
            return TranslateGeometry(this, moveDelta);
        }

        #endregion

        #region Static Helpers

        /// <summary>
        /// Every coordinate, including the closing one, gets the same delta, so the result stays a
        /// closed ring when the input was closed.
        /// </summary>
        static LinearRing TranslateLinearRing(Coordinate[] oldCoordinates, LatitudeLongitude MoveDelta)
        {
            Coordinate[] ResultCoords = MoveCoordinates(oldCoordinates, MoveDelta);
            return geometryFactory.CreateLinearRing(ResultCoords);           
        }

        static Coordinate[] MoveCoordinates(Coordinate[] coordinates, LatitudeLongitude MoveDelta)
        {
            List<Coordinate> ResultCoords = new List<Coordinate>();

            foreach(Coordinate coord in coordinates)
            {
                // LatitudeLongitude takes latitude first, so Y and X are swapped going in and
                // swapped back when the coordinate is rebuilt.
                LatitudeLongitude LatLong = new LatitudeLongitude(coord.Y, coord.X);
                LatLong += MoveDelta;
                ResultCoords.Add(new Coordinate(LatLong.Longitude, LatLong.Latitude));
            }
            return ResultCoords.ToArray();
        }

        static DepictionGeometry TranslateGeometry(DepictionGeometry geom, LatitudeLongitude moveDelta)
        {
            // An empty geometry has no coordinate to move, so the caller gets null instead of a
            // wrapper.
            if (geom.IsEmpty)
                return null;

            if (geom.Geometry is Polygon)
            {
                // We need to move the cordinates.
                Polygon polygon = geom.Geometry as Polygon;
                if (polygon != null)
                {
                    // The exterior ring and each hole are moved separately and put back together,
                    // so the polygon keeps its holes.
                    LinearRing NewRing = TranslateLinearRing(polygon.ExteriorRing.Coordinates, moveDelta);
                    List<LinearRing> InteriorRings = new List<LinearRing>();
                    foreach (LineString interiorRing in polygon.InteriorRings)
                        InteriorRings.Add(TranslateLinearRing(interiorRing.Coordinates, moveDelta));
                    // The source geometry's factory is used, so its precision model and SRID carry
                    // over to the moved polygon.
                    return new DepictionGeometry(geom.Geometry.Factory.CreatePolygon(NewRing, InteriorRings.ToArray()));
                }
            }
            else if (geom.Geometry is Point)
            {
                LatitudeLongitude LatLon = new LatitudeLongitude(geom.Geometry.Coordinate.Y, geom.Geometry.Coordinate.X);
                LatLon += moveDelta;
                // The point is built directly rather than through a factory, so it gets the
                // library's default factory.
                return new DepictionGeometry(new Point(LatLon.Longitude, LatLon.Latitude));
            }
            else if (geom.Geometry is LineString)
            {
                // In NetTopologySuite a LinearRing is also a LineString, so a bare ring comes
                // through this branch and is rebuilt as a plain LineString. Multi-part geometries
                // and collections reach the throw below.
                LineString LineString = geom.Geometry as LineString;
                if (LineString != null)
                {
                    Coordinate[] NewCoordinates = MoveCoordinates(LineString.Coordinates, moveDelta);
                    return new DepictionGeometry(geom.Geometry.Factory.CreateLineString(NewCoordinates));
                }
            }
            else
                throw new Exception( string.Format("Cannot translate. Unsupported geometry type {0}", geom.GeometryType));
            return null;
        }

        #endregion
    }
}
