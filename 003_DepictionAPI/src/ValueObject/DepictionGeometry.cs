using System;
using System.Collections.Generic;
using Depiction.API.Interface;
using GeoAPI.Geometries;
using GisSharpBlog.NetTopologySuite.Geometries;
using GisSharpBlog.NetTopologySuite.Algorithm;

namespace Depiction.API.ValueObject
{
    public class DepictionGeometry : IDepictionSpatialData
    {
        private static readonly IGeometryFactory geometryFactory = new GeometryFactory();
        private IGeometry geometry;

        public DepictionGeometry(LatitudeLongitude topLeft, LatitudeLongitude bottomRight)
        {
            Coordinate[] coordinates = new Coordinate[5]
                                           {
                                               new Coordinate(topLeft.Longitude, topLeft.Latitude),
                                               new Coordinate(bottomRight.Longitude, topLeft.Latitude),
                                               new Coordinate(bottomRight.Longitude, bottomRight.Latitude),
                                               new Coordinate(topLeft.Longitude, bottomRight.Latitude),
                                               new Coordinate(topLeft.Longitude, topLeft.Latitude)
                                           };
            ILinearRing ring = geometryFactory.CreateLinearRing(coordinates);
            InitializeFromGeometry(geometryFactory.CreatePolygon(ring, null));
        }

        public DepictionGeometry(IGeometry geometry) { InitializeFromGeometry(geometry); }

        private void InitializeFromGeometry(IGeometry aGeometry)
        {
            if (aGeometry != null) geometry = aGeometry;
            else
            {
                GeometryFactory geometryFactory = new GeometryFactory();
                geometry = geometryFactory.CreatePoint((ICoordinate)null);
            }
        }

        public Boolean Intersects(IDepictionSpatialData g) { return DepictionAccess.SpatialOps.Intersects(this, g); }

        public DepictionGeometry BoundingBox { get { return new DepictionGeometry(geometry.Envelope); } }

        public IGeometry Intersection(DepictionGeometry other) { return geometry.Intersection(other.Geometry); }

        public Boolean EqualsExact(IGeometry other) { return geometry.EqualsExact(other); }

        public IGeometry Geometry { get { return geometry; } }

        public Boolean Within(DepictionGeometry g) { return geometry.Within(g.Geometry); }

        public Boolean Contains(DepictionGeometry g) { return geometry.Contains(g.Geometry); }

        public Boolean Covers(IGeometry g) { return geometry.Covers(g); }

        public Boolean Crosses(IGeometry g) { return geometry.Crosses(g); }

        public Boolean Overlaps(IGeometry g) { return geometry.Overlaps(g); }

        public Boolean Touches(IGeometry g) { return geometry.Touches(g); }

        public Boolean Disjoint(IGeometry g) { return geometry.Disjoint(g); }

        public Double Distance(IGeometry g) { return geometry.Distance(g); }

        public Double Distance(DepictionGeometry g) { return geometry.Distance(g.Geometry); }

        #region Geometry overrides

        public String GeometryType { get { return geometry.GeometryType; } }

        public Double Area { get { return geometry.Area; } }

        public Double Length { get { return geometry.Length; } }

        public Int32 NumGeometries { get { return geometry.NumGeometries; } }

        public Int32 NumPoints { get { return geometry.NumPoints; } }

        public IGeometry Boundary { get { return geometry.Boundary; } }

        public ICoordinate Coordinate { get { return geometry.Coordinate; } }

        public override Boolean Equals(Object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            DepictionGeometry G = obj as DepictionGeometry;
            if (ReferenceEquals(null, G)) return false;
            if (ReferenceEquals(null, Geometry)) return false;
            if (ReferenceEquals(null, G.Geometry)) return false;
            if (Geometry != null && G.Geometry != null) return ((IEquatable<IGeometry>)Geometry).Equals(G.Geometry);
            return true;
        }

        public ICoordinate[] Coordinates { get { return geometry.Coordinates; } }

        public IGeometry Envelope { get { return geometry.Envelope; } }

        public IEnvelope EnvelopeInternal { get { return geometry.EnvelopeInternal; } }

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

        static ILinearRing TranslateLinearRing(ICoordinate[] oldCoordinates, LatitudeLongitude MoveDelta)
        {
            ICoordinate[] ResultCoords = MoveCoordinates(oldCoordinates, MoveDelta);
            return geometryFactory.CreateLinearRing(ResultCoords);           
        }

        static ICoordinate[] MoveCoordinates(ICoordinate[] coordinates, LatitudeLongitude MoveDelta)
        {
            List<ICoordinate> ResultCoords = new List<ICoordinate>();

            foreach(ICoordinate coord in coordinates)
            {
                LatitudeLongitude LatLong = new LatitudeLongitude(coord.Y, coord.X);
                LatLong += MoveDelta;
                ResultCoords.Add(new Coordinate(LatLong.Longitude, LatLong.Latitude));
            }
            return ResultCoords.ToArray();
        }

        static DepictionGeometry TranslateGeometry(DepictionGeometry geom, LatitudeLongitude moveDelta)
        {
            if (geom.IsEmpty)
                return null;

            if (geom.Geometry is IPolygon)
            {
                // We need to move the cordinates.
                IPolygon polygon = geom.Geometry as IPolygon;
                if (polygon != null)
                {
                    ILinearRing NewRing = TranslateLinearRing(polygon.ExteriorRing.Coordinates, moveDelta);
                    List<ILinearRing> InteriorRings = new List<ILinearRing>();
                    foreach (ILineString interiorRing in polygon.InteriorRings)
                        InteriorRings.Add(TranslateLinearRing(interiorRing.Coordinates, moveDelta));
                    return new DepictionGeometry(geom.Geometry.Factory.CreatePolygon(NewRing, InteriorRings.ToArray()));
                }
            }
            else if (geom.Geometry is IPoint)
            {
                LatitudeLongitude LatLon = new LatitudeLongitude(geom.Geometry.Coordinate.Y, geom.Geometry.Coordinate.X);
                LatLon += moveDelta;
                return new DepictionGeometry(new Point(LatLon.Longitude, LatLon.Latitude));
            }
            else if (geom.Geometry is ILineString)
            {
                ILineString LineString = geom.Geometry as ILineString;
                if (LineString != null)
                {
                    ICoordinate[] NewCoordinates = MoveCoordinates(LineString.Coordinates, moveDelta);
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
