/*
 * An element's zone of influence as published: its geometry type and its outlines (with holes)
 * in latitude and longitude.
 */
namespace DepictionSilverlight.Data
{
    public class ZoneOfInfluence
    {
        public GeometryType GeometryType { get; set; }
        public ZOIGeometry[] ZOIGeometries { get; set; }
    }
}
