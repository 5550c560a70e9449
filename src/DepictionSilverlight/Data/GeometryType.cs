/*
 * The kinds of zone of influence a published element can carry (copied from the desktop API).
 */
namespace DepictionSilverlight.Data
{
    public enum GeometryType
    {
        Point,
        LineString,
        Polygon,
        MultiPoint,
        MultiLineString,
        MultiPolygon,
        Coverage,
    }
}
