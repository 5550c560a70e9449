/*
 * Geometry kinds of data, and None is first, so it is the default value.
 */
namespace Depiction.API.Enums
{
    public enum DataCategory
    {
        None,
        Raster,
        Line,
        Polygon,
        Point,
    }
}
