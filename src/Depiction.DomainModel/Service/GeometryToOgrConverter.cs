/*
 * Zones of influence as OGR geometries (for the GML export) and as well-known text (for the
 * program's text converter), and well-known text back into geometries.
 */
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.NonWPFConverters;
using NetTopologySuite.IO;

namespace Depiction.DomainModel.Service
{
    public class GeometryToOgrConverter : IGeometryToTextConverter
    {
        /// <summary>The zone's geometry as an OGR geometry; null for an empty zone or a grid.</summary>
        public static OSGeo.OGR.Geometry ZOIToOgrGeometry(IZoneOfInfluence zoi)
        {
            string wkt = ToWkt(zoi);
            return wkt == null ? null : OSGeo.OGR.Geometry.CreateFromWkt(wkt);
        }

        public string ZOIGeometryToWkt(ZoneOfInfluence zoi)
        {
            return ToWkt(zoi);
        }

        public DepictionGeometry WktToZoiGeometry(string geometryWkt)
        {
            return new DepictionGeometry(new WKTReader().Read(geometryWkt));
        }

        private static string ToWkt(IZoneOfInfluence zoi)
        {
            var geometry = zoi == null ? null : zoi.Geometry as DepictionGeometry;
            if (geometry == null || geometry.IsEmpty)
                return null;
            return geometry.Geometry.AsText();
        }
    }
}
