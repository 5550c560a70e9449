/*
 * An image laid over a geographic box, with its source and title (as the desktop's image element
 * info has them). SetMap gives the image and the corners it covers; Crop redraws the part of it
 * that lies in another box at the given pixel size (linear in degrees), after which Map, TopLeft
 * and BottomRight are those of the cropped image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DepictionSilverlight.Data
{
    public class ImageElementInfo
    {
        private BitmapImage image;

        public ImageElementInfo(string retrievedFrom, string title)
        {
            RetrievedFrom = retrievedFrom;
            Title = title;
        }

        public string RetrievedFrom { get; private set; }
        public string Title { get; private set; }
        public ImageSource Map { get; private set; }
        public LatitudeLongitude TopLeft { get; private set; }
        public LatitudeLongitude BottomRight { get; private set; }

        public void SetMap(LatitudeLongitude topLeft, LatitudeLongitude bottomRight, BitmapImage map)
        {
            TopLeft = topLeft;
            BottomRight = bottomRight;
            image = map;
            Map = map;
        }

        public void Crop(BoundingBox box, double width, double height)
        {
            double pixelWidth = image.PixelWidth, pixelHeight = image.PixelHeight;
            double degreesWide = BottomRight.Longitude - TopLeft.Longitude;
            double degreesHigh = TopLeft.Latitude - BottomRight.Latitude;
            // Source pixels of the box, then the scale that draws them at width x height.
            double left = (box.Left - TopLeft.Longitude) / degreesWide * pixelWidth;
            double top = (TopLeft.Latitude - box.Top) / degreesHigh * pixelHeight;
            double scaleX = width / ((box.Right - box.Left) / degreesWide * pixelWidth);
            double scaleY = height / ((box.Top - box.Bottom) / degreesHigh * pixelHeight);

            var source = new Image { Source = image, Width = pixelWidth, Height = pixelHeight, Stretch = Stretch.Fill };
            source.Measure(new Size(pixelWidth, pixelHeight));
            source.Arrange(new Rect(0, 0, pixelWidth, pixelHeight));
            var transform = new TransformGroup();
            transform.Children.Add(new TranslateTransform { X = -left, Y = -top });
            transform.Children.Add(new ScaleTransform { ScaleX = scaleX, ScaleY = scaleY });
            var cropped = new WriteableBitmap((int)width, (int)height);
            cropped.Render(source, transform);
            cropped.Invalidate();

            Map = cropped;
            TopLeft = box.TopLeft;
            BottomRight = box.BottomRight;
        }
    }
}
