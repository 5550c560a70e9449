/*
 * The area an element covers on the map (point, line, polygon or a coverage), with the colours it
 * is drawn in and its drawing in world-canvas pixels through the pixel converter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.NonWPFConverters;
using NetTopologySuite.Geometries;
using Geometry = NetTopologySuite.Geometries.Geometry;
using GeometryCollection = NetTopologySuite.Geometries.GeometryCollection;

namespace Depiction.Core.Entity
{
    public class ZoneOfInfluence : IZoneOfInfluence
    {
        /// <summary>
        /// Null stands for an empty zone. IsEmpty, Intersects and the pixel views all treat it that
        /// way.
        /// </summary>
        private IDepictionSpatialData geometry;
        private string strokeColor = "Black";
        private string fillColor = "Transparent";
        private bool scaleStrokeThickness;
        private DoubleCollection strokeDashCollection;
        private IList<Visual> zoiDrawingVisual = new List<Visual>();

        public ZoneOfInfluence()
        {
        }

        public ZoneOfInfluence(Geometry geometry)
        {
            // A null geometry stays null rather than being wrapped.
            this.geometry = geometry == null ? null : new DepictionGeometry(geometry);
        }

        public ZoneOfInfluence(IDepictionSpatialData geometry)
        {
            this.geometry = geometry;
        }

        public bool IsEmpty { get { return geometry == null || geometry.IsEmpty; } }

        public bool Intersects(IZoneOfInfluence zoiToCheck)
        {
            // If either side is empty, the answer is false before the spatial data is asked.
            if (IsEmpty || zoiToCheck == null || zoiToCheck.IsEmpty) return false;
            return geometry.Intersects(zoiToCheck.Geometry);
        }

        public bool Intersects(DepictionGeometry otherGeometry)
        {
            // Only a null argument is screened here; whether the other geometry is empty is left
            // to its own Intersects.
            if (IsEmpty || otherGeometry == null) return false;
            return otherGeometry.Intersects(geometry);
        }

        public GeometryType GeometryType
        {
            get
            {
                // A grid is a coverage. Otherwise, the geometry's type name is parsed into the
                // enum, and a null geometry or a name with no matching member falls back to Point.
                if (geometry is IGridSpatialData) return GeometryType.Coverage;
                GeometryType type;
                if (geometry != null && Enum.TryParse(geometry.GeometryType, out type)) return type;
                return GeometryType.Point;
            }
        }

        public IDepictionSpatialData Geometry { get { return geometry; } }

        public StreamGeometry DrawGeometry
        {
            // The drawing is rebuilt on every read with the current pixel converter. Spatial data
            // that is not a DepictionGeometry reaches the converter as null.
            get { return GeoIGeometryConverter.IGeometryToStreamGeometry(geometry as DepictionGeometry, CommonData.PixelConverter); }
        }

        /// <summary>
        /// Each line and ring of the zone as world-canvas pixel points.
        /// </summary>
        public List<PointCollection> ZOIWorldPixelGeometries
        {
            get
            {
                var pixelGeometries = new List<PointCollection>();
                var depictionGeometry = geometry as DepictionGeometry;
                // Without a converter, or without a non-empty DepictionGeometry, the list is empty
                // rather than null.
                if (depictionGeometry == null || depictionGeometry.IsEmpty || CommonData.PixelConverter == null) return pixelGeometries;
                foreach (var line in LinesOf(depictionGeometry.Geometry))
                {
                    // The geometry keeps longitude in X and latitude in Y, so they swap places to
                    // build each LatitudeLongitude.
                    var points = line.Coordinates.Select(c => CommonData.PixelConverter.WorldToGeoCanvas(new LatitudeLongitude(c.Y, c.X)));
                    pixelGeometries.Add(new PointCollection(points));
                }
                return pixelGeometries;
            }
        }

        /// <summary>
        /// A polygon gives its outer ring and then each hole, so a polygon with one hole yields two
        /// lines. A line string gives itself, and collections are walked recursively. Points give
        /// nothing, so a point zone has no pixel lines.
        /// </summary>
        private static IEnumerable<LineString> LinesOf(Geometry geom)
        {
            var polygon = geom as Polygon;
            if (polygon != null)
                return new[] { (LineString)polygon.ExteriorRing }.Concat(polygon.InteriorRings);
            var line = geom as LineString;
            if (line != null)
                return new[] { line };
            var collection = geom as GeometryCollection;
            if (collection != null)
                return collection.Geometries.SelectMany(LinesOf);
            return new LineString[0];
        }

        /// <summary>
        /// Colours are kept as names. Every setter notifies, even when the value has not changed.
        /// </summary>
        public string StrokeColor { get { return strokeColor; } set { Change(ref strokeColor, value, "StrokeColor"); } }

        public string FillColor { get { return fillColor; } set { Change(ref fillColor, value, "FillColor"); } }

        public bool ScaleStrokeThickness { get { return scaleStrokeThickness; } set { Change(ref scaleStrokeThickness, value, "ScaleStrokeThickness"); } }

        public DoubleCollection StrokeDashCollection { get { return strokeDashCollection; } set { Change(ref strokeDashCollection, value, "StrokeDashCollection"); } }

        public IList<Visual> ZOIDrawingVisual { get { return zoiDrawingVisual; } set { Change(ref zoiDrawingVisual, value, "ZOIDrawingVisual"); } }

        /// <summary>
        /// ZoneOfInfluenceChanging fires before the swap, so its handlers still see the old
        /// geometry. ZoneOfInfluenceChanged fires only after the property notifications.
        /// </summary>
        public void SetGeometry(IDepictionSpatialData geom)
        {
            if (ZoneOfInfluenceChanging != null) ZoneOfInfluenceChanging(this);
            geometry = geom;
            FinalizeZOIGeometryChanges();
        }

        public void SetGeometry(Geometry geom)
        {
            // A null geometry clears the zone while still raising both events.
            SetGeometry(geom == null ? null : new DepictionGeometry(geom));
        }

        /// <summary>
        /// Tells the drawings and the element that the geometry has changed.
        /// </summary>
        public void FinalizeZOIGeometryChanges()
        {
            // DrawGeometry and ZOIWorldPixelGeometries are derived from the geometry, so bindings
            // to them are told to read again too.
            NotifyPropertyChanged("Geometry");
            NotifyPropertyChanged("DrawGeometry");
            NotifyPropertyChanged("ZOIWorldPixelGeometries");
            if (ZoneOfInfluenceChanged != null) ZoneOfInfluenceChanged(this);
        }

        public void Translate(LatitudeLongitude moveDelta)
        {
            var depictionGeometry = geometry as DepictionGeometry;
            // Empty zones and spatial data that is not a DepictionGeometry are left unmoved, and
            // no events fire.
            if (depictionGeometry == null || depictionGeometry.IsEmpty) return;
            // Going through SetGeometry raises the same events as any other geometry change.
            SetGeometry(depictionGeometry.TranslateGeometry(moveDelta));
        }

        public event Action<IZoneOfInfluence> ZoneOfInfluenceChanged;
        public event Action<IZoneOfInfluence> ZoneOfInfluenceChanging;
        public event PropertyChangedEventHandler PropertyChanged;

        private void Change<T>(ref T field, T value, string propertyName)
        {
            field = value;
            NotifyPropertyChanged(propertyName);
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
