using System.Drawing;
using System.Drawing.Imaging;

namespace Depiction.API.ValueObject
{
    /// <summary>A bitmap to become an image element, with its format, corners, source and title.</summary>
    public class ImageElementInfo
    {
        public Bitmap Map { get; set; }
        public ImageFormat ImageFormat { get; set; }
        public LatitudeLongitude TopLeft { get; set; }
        public LatitudeLongitude BottomRight { get; set; }
        public string RetrievedFrom { get; set; }
        public string Title { get; set; }
    }
}
