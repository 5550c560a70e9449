/*
 * Converts a zone of influence's geometry to WKT text, and WKT text back into a geometry.
 */
using Depiction.API.ValueObject;
using Depiction.Core.Entity;

namespace Depiction.Core.NonWPFConverters
{
    public interface IGeometryToTextConverter
    {
        string ZOIGeometryToWkt(ZoneOfInfluence zoi);
        DepictionGeometry WktToZoiGeometry(string geometryWkt);
    }
}
