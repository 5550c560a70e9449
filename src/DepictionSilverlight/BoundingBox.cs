/*
 * Holds a rectangle given by latitude and longitude edges, built from two corner points, and hands
 * back its corners and centre as new LatitudeLongitude values on every read. It also carries a map
 * image size that none of the edges use.
 */
using System.Windows;

namespace DepictionSilverlight
{
    /// <summary>
    /// Bounding box given by latitude and longitude edges
    /// </summary>
    public class BoundingBox
    {
        private Size mapImageSize;

        /// <summary>
        /// Top and Bottom come from the corners' latitudes, Left and Right from their longitudes;
        /// no ordering between them is checked.
        /// </summary>
        public BoundingBox(LatitudeLongitude topLeft, LatitudeLongitude bottomRight)
        {
            Left = topLeft.Longitude;
            Top = topLeft.Latitude;
            Right = bottomRight.Longitude;
            Bottom = bottomRight.Latitude;
        }

        public double Left { get; set; }
        public double Right { get; set; }
        public double Top { get; set; }
        public double Bottom { get; set; }
        
        public LatitudeLongitude TopLeft { get { return new LatitudeLongitude { Latitude = Top, Longitude = Left }; } }
        public LatitudeLongitude TopRight { get { return new LatitudeLongitude { Latitude = Top, Longitude = Right }; } }
        /// <summary>
        /// Center averages each pair of edges, so Top 48, Bottom 46, Left -124, Right -120 gives
        /// latitude 47 and longitude -122.
        /// </summary>
        public LatitudeLongitude Center { get { return new LatitudeLongitude((Bottom + Top) / 2.0, (Right + Left) / 2.0); } }
        public LatitudeLongitude BottomLeft { get { return new LatitudeLongitude { Latitude = Bottom, Longitude = Left }; } }
        public LatitudeLongitude BottomRight { get { return new LatitudeLongitude { Latitude = Bottom, Longitude = Right }; } }
        public Size MapImageSize
        {
            get { return mapImageSize; }
            set { mapImageSize = value; }
        }
    }
}
