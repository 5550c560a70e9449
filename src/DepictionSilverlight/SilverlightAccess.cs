/*
 * The viewer's shared objects: the converter between latitude/longitude and world-canvas units,
 * and the VisualAccess that tells listeners how many world-canvas units one screen pixel spans.
 * The viewer sets both when it is created.
 */
using DepictionSilverlight.Proj.Net;

namespace DepictionSilverlight
{
    public static class SilverlightAccess
    {
        public static MercatorCoordinateConverter PixelConverter { get; set; }
        public static VisualAccess VisualAccess { get; set; }
    }
}
