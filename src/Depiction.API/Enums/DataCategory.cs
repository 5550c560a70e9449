/*
 * Geometry kinds of data, then what an element stands for (label, object, annotation, elevation,
 * image); None is first, so it is the default value.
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
        Label,
        Object,
        Annotation,
        Elevation,
        Image,
    }
}
