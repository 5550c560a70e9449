/*
 * Downloads an image from a URL into memory and copies it onto a new bitmap of the requested width
 * and height.
 */
using System.Drawing;
using System.IO;
using System.Net;

namespace Depiction.API.Service
{
    public static class ImageDownloadService
    {
        public static Bitmap DownloadImage(string url, int imageHeight, int imageWidth)
        {
            var bitmap = new Bitmap(imageWidth, imageHeight);
            var bounds = new Rectangle(0, 0, imageWidth, imageHeight);
            var client = new WebClient();
            byte[] data = client.DownloadData(url);

            using (var stream = new MemoryStream(data))
            {
                using (var downloaded = Image.FromStream(stream, true, true))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        // The source and destination rectangles are the same, so the image's
                        // top-left region is copied at pixel size without scaling. A larger image
                        // is cropped, and a smaller one leaves the rest of the bitmap blank.
                        graphics.DrawImage(downloaded, bounds, bounds, GraphicsUnit.Pixel);
                    }
                }
            }

            return bitmap;
        }
    }
}
