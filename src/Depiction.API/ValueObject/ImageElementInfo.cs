using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Depiction.API.ValueObject
{
    /// <summary>A bitmap to become an image element, with its format, corners, source and title.</summary>
    public class ImageElementInfo
    {
        public ImageElementInfo(string retrievedFrom, string title)
        {
            RetrievedFrom = retrievedFrom;
            Title = title;
            ImageFormat = ImageFormat.Png;
        }

        public Bitmap Map { get; set; }
        public ImageFormat ImageFormat { get; set; }
        public LatitudeLongitude TopLeft { get; set; }
        public LatitudeLongitude BottomRight { get; set; }
        public string RetrievedFrom { get; set; }
        public string Title { get; set; }

        /// <summary>Gives the image and the corners it covers.</summary>
        public void SetMap(LatitudeLongitude topLeft, LatitudeLongitude bottomRight, Bitmap map)
        {
            TopLeft = topLeft;
            BottomRight = bottomRight;
            Map = map;
        }

        /// <summary>
        /// Cuts the image down to the part inside the box, drawn at width by height pixels, and
        /// takes the box's corners as its own.
        /// </summary>
        public void Crop(BoundingBox box, double width, double height)
        {
            double pixelsPerLong = Map.Width / (BottomRight.Longitude - TopLeft.Longitude);
            double pixelsPerLat = Map.Height / (TopLeft.Latitude - BottomRight.Latitude);
            var source = new RectangleF((float)((box.Left - TopLeft.Longitude) * pixelsPerLong), (float)((TopLeft.Latitude - box.Top) * pixelsPerLat),
                                        (float)((box.Right - box.Left) * pixelsPerLong), (float)((box.Top - box.Bottom) * pixelsPerLat));
            var cropped = new Bitmap((int)width, (int)height);
            using (var graphics = Graphics.FromImage(cropped))
                graphics.DrawImage(Map, new RectangleF(0, 0, (float)width, (float)height), source, GraphicsUnit.Pixel);
            Map.Dispose();
            SetMap(box.TopLeft, box.BottomRight, cropped);
        }

        /// <summary>The image could not be had: it is dropped and the user told why.</summary>
        public void Fail(Exception exception)
        {
            Map = null;
            DepictionAccess.NotificationService.SendNotification(string.Format("Could not retrieve {0} from {1}: {2}", Title, RetrievedFrom, exception.Message));
        }
    }
}
