/*
 * Fetches one map image from an ArcIMS image service: it posts an ArcXML GET_IMAGE request for the
 * box at the box's MapImageSize, with the named layers shown or hidden, then downloads the image
 * at the address the answer gives and reports the envelope the answer says the image covers.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.MapService.Adapter
{
    public class ArcImsImageRetriever : IArcImsImageRetriever
    {
        /// <summary>
        /// The request envelope is minx=Left, miny=Bottom, maxx=Right, maxy=Top. The image size is
        /// cast to int, so a width of 512.9 is sent as 512.
        /// </summary>
        public Bitmap GetTile(string webServiceUrl, BoundingBox boundingBox, IEnumerable<string> visibleLayers, IEnumerable<string> hiddenLayers, out BoundingBox resultingBox)
        {
            var request = new StringBuilder();
            // The invariant culture makes the coordinates use '.' as the decimal point in every
            // locale. Layer ids are inserted as given, visible ones before hidden ones.
            request.AppendFormat(CultureInfo.InvariantCulture,
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?><ARCXML version=\"1.1\"><REQUEST><GET_IMAGE><PROPERTIES><ENVELOPE minx=\"{0}\" miny=\"{1}\" maxx=\"{2}\" maxy=\"{3}\"/><IMAGESIZE width=\"{4}\" height=\"{5}\"/><LAYERLIST>",
                boundingBox.Left, boundingBox.Bottom, boundingBox.Right, boundingBox.Top, (int)boundingBox.MapImageSize.Width, (int)boundingBox.MapImageSize.Height);
            foreach (var layer in visibleLayers)
                request.AppendFormat("<LAYERDEF id=\"{0}\" visible=\"true\"/>", layer);
            foreach (var layer in hiddenLayers)
                request.AppendFormat("<LAYERDEF id=\"{0}\" visible=\"false\"/>", layer);
            request.Append("</LAYERLIST></PROPERTIES></GET_IMAGE></REQUEST></ARCXML>");

            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                var answer = new XmlDocument();
                // UploadString sends the request as a POST. An answer that is not XML throws
                // XmlException.
                answer.LoadXml(client.UploadString(webServiceUrl, request.ToString()));
                var envelope = (XmlElement)answer.SelectSingleNode("//IMAGE/ENVELOPE");
                var output = (XmlElement)answer.SelectSingleNode("//IMAGE/OUTPUT");
                // If the answer has no IMAGE with both ENVELOPE and OUTPUT, such as an error
                // reply, a WebException is thrown that carries the answer's text.
                if (envelope == null || output == null)
                    throw new WebException("The image service gave no image: " + answer.InnerText);

                // resultingBox comes from the service's envelope, not the requested box. The first
                // corner is built from maxy and minx, the second from miny and maxx.
                resultingBox = new BoundingBox(new LatitudeLongitude(Coordinate(envelope, "maxy"), Coordinate(envelope, "minx")),
                                               new LatitudeLongitude(Coordinate(envelope, "miny"), Coordinate(envelope, "maxx")));
                // A second request downloads the image. The MemoryStream is not disposed, because
                // a GDI+ Bitmap reads from its stream for as long as the bitmap lives.
                return new Bitmap(new MemoryStream(client.DownloadData(output.GetAttribute("url"))));
            }
        }

        private static double Coordinate(XmlElement envelope, string name)
        {
            // A missing attribute yields "", which double.Parse rejects with a FormatException.
            return double.Parse(envelope.GetAttribute(name), CultureInfo.InvariantCulture);
        }
    }
}
