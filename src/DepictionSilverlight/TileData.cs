/*
 * One background tile: its zoom level, its image and the corners it covers.
 */
using System.Windows.Media;

namespace DepictionSilverlight
{
    public class TileData
    {
        public TileData(string zoomLevel, ImageSource tileSource, LatitudeLongitude topLeft, LatitudeLongitude bottomRight)
        {
            ZoomLevel = zoomLevel;
            TileSource = tileSource;
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        public string ZoomLevel { get; private set; }
        public ImageSource TileSource { get; private set; }
        public LatitudeLongitude TopLeft { get; private set; }
        public LatitudeLongitude BottomRight { get; private set; }
    }
}
