/*
 * A georeferenced image element: its corners and rotation as published, and the box in
 * world-canvas units that the element works out from them on each viewport change.
 */
using System.Windows;

namespace DepictionSilverlight.Data
{
    public class ImageMetadata
    {
        public LatitudeLongitude TopLeftLatitudeLongitude { get; set; }
        public LatitudeLongitude BottomRightLatitudeLongitude { get; set; }
        public double Rotation { get; set; }

        public Point TopLeftPoint { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
