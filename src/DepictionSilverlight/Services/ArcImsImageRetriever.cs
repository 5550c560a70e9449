/*
 * Gets map images from an ArcIMS image service: GetTile posts an ArcXML GET_IMAGE request for a
 * box (an image as wide as the box's MapImageSize and as high as keeps the box's proportions in
 * degrees, so the service draws the box itself), reads the OUTPUT address and ENVELOPE of the
 * reply, downloads that image and raises ImageReceivedEvent with it and the box it covers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;

namespace DepictionSilverlight.Services
{
    /// <summary>
    /// Holds no state but the event, and each GetTile call uses its own WebClient, so several
    /// requests can run at once and their images may arrive in any order.
    /// </summary>
    public class ArcImsImageRetriever
    {
        /// <summary>
        /// Raised once per completed request, with the downloaded image and the box read from the
        /// reply's ENVELOPE, which may differ from the box that was asked for.
        /// </summary>
        public event Action<BitmapImage, BoundingBox> ImageReceivedEvent;

        public void GetTile(string url, BoundingBox boundingBox, List<string> visibleLayers, List<string> hiddenLayers)
        {
            var c = CultureInfo.InvariantCulture;
            double width = boundingBox.MapImageSize.Width;
            // Height keeps the box's proportions in degrees: a box 20 degrees wide and 10 high
            // with a width of 800 gives round(800 * 10 / 20) = 400.
            double height = Math.Round(width * (boundingBox.Top - boundingBox.Bottom) / (boundingBox.Right - boundingBox.Left));
            var request = new StringBuilder();
            request.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ARCXML version=\"1.1\"><REQUEST><GET_IMAGE><PROPERTIES>");
            // InvariantCulture writes the coordinates with a dot as the decimal separator in any
            // locale; the ArcXML order minx, miny, maxx, maxy is left, bottom, right, top.
            request.AppendFormat(c, "<ENVELOPE minx=\"{0}\" miny=\"{1}\" maxx=\"{2}\" maxy=\"{3}\" />",
                                 boundingBox.Left, boundingBox.Bottom, boundingBox.Right, boundingBox.Top);
            request.AppendFormat(c, "<IMAGESIZE width=\"{0}\" height=\"{1}\" />", width, height);
            request.Append("<LAYERLIST>");
            // Visible layers are listed before hidden ones, and two empty lists give an empty
            // LAYERLIST.
            foreach (var layer in visibleLayers)
                request.AppendFormat("<LAYERDEF id=\"{0}\" visible=\"true\" />", layer);
            foreach (var layer in hiddenLayers)
                request.AppendFormat("<LAYERDEF id=\"{0}\" visible=\"false\" />", layer);
            request.Append("</LAYERLIST></PROPERTIES></GET_IMAGE></REQUEST></ARCXML>");

            var client = new WebClient();
            client.Headers[HttpRequestHeader.ContentType] = "text/xml";
            // The handler captures the requested MapImageSize so that the box built from the reply
            // carries the same pixel size.
            client.UploadStringCompleted += (sender, e) => ReadResponse(e.Result, boundingBox.MapImageSize);
            client.UploadStringAsync(new Uri(url), "POST", request.ToString());
        }

        /// <summary>
        /// Every element in the reply is scanned, so if OUTPUT or ENVELOPE appears more than once,
        /// the last one read wins.
        /// </summary>
        private void ReadResponse(string response, Size mapImageSize)
        {
            string imageUrl = null;
            BoundingBox resultingBox = null;
            using (var reader = XmlReader.Create(new StringReader(response)))
            {
                while (reader.Read())
                {
                    if (reader.NodeType != XmlNodeType.Element) continue;
                    if (reader.Name == "OUTPUT")
                        imageUrl = reader.GetAttribute("url");
                    else if (reader.Name == "ENVELOPE")
                    {
                        var c = CultureInfo.InvariantCulture;
                        // minx and maxx are longitudes and miny and maxy are latitudes, so the
                        // top-left corner takes maxy and minx, and the bottom-right corner takes
                        // miny and maxx.
                        var topLeft = new LatitudeLongitude(double.Parse(reader.GetAttribute("maxy"), c), double.Parse(reader.GetAttribute("minx"), c));
                        var bottomRight = new LatitudeLongitude(double.Parse(reader.GetAttribute("miny"), c), double.Parse(reader.GetAttribute("maxx"), c));
                        resultingBox = new BoundingBox(topLeft, bottomRight) { MapImageSize = mapImageSize };
                    }
                }
            }
            // Unless the reply gives both an image address and an envelope, nothing is downloaded
            // and the event is not raised.
            if (imageUrl == null || resultingBox == null) return;

            var imageClient = new WebClient();
            imageClient.OpenReadCompleted += (sender, e) =>
            {
                var image = new BitmapImage();
                using (var stream = e.Result)
                    image.SetSource(stream);
                if (ImageReceivedEvent != null)
                    ImageReceivedEvent(image, resultingBox);
            };
            imageClient.OpenReadAsync(new Uri(imageUrl));
        }
    }
}
