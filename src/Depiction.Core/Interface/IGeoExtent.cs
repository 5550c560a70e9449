/*
 * Describes a rectangular geographic area by its four corners and center as latitude-longitude
 * pairs, its width and height, and a settable size in pixels.
 */
using Depiction.API.ValueObject;

namespace Depiction.Core.Interface
{
    public interface IGeoExtent
    {
        LatitudeLongitude NorthWest { get; }
        LatitudeLongitude SouthWest { get; }
        LatitudeLongitude SouthEast { get; }
        LatitudeLongitude NorthEast { get; }
        LatitudeLongitude Center { get; }

        double Width { get; }
        double Height { get; }

        double WidthInPixels { get; set; }
        double HeightInPixels { get; set; }
    }
}
