/*
 * Stand-in for the map services the tile, gatherer and geocoder add-ins call (OpenStreetMap tiles
 * and API, the NASA JPL and TerraServer WMS and tiles, the NAIP map server, the weather service's
 * WFS and the geocoder): a loopback HTTP server used as the program's HTTP proxy (http_proxy).
 * Each answer is made from the request: tiles and map images drawn for the asked tile or box, OSM
 * XML with a road grid over the asked box, forecast GML for the asked points, a geocode worked
 * out from the address text.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace Depiction.Stubs.MapServices
{
    public class MapServer
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        private readonly TcpListener listener;

        public MapServer(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public static void Main(string[] args)
        {
            var server = new MapServer(args.Length > 0 ? int.Parse(args[0]) : 8089);
            server.Start();
            Console.WriteLine("Map services stand-in on http://127.0.0.1:{0}/ (set http_proxy to it)", server.Port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }) { IsBackground = true }.Start();
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var head = ReadLine(stream).Split(' ');
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (var line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
                    headers[line.Substring(0, line.IndexOf(':'))] = line.Substring(line.IndexOf(':') + 1).Trim();
                // The body is read only by its Content-Length. A chunked body, which HTTP/1.1
                // servers accept, is left unread here, and the request is handled as if it had an
                // empty body.
                var body = new byte[headers.ContainsKey("Content-Length") ? int.Parse(headers["Content-Length"]) : 0];
                for (int read = 0; read < body.Length; )
                    read += stream.Read(body, read, body.Length - read);

                var url = new Uri(head[1].StartsWith("/") ? "http://" + headers["Host"] + head[1] : head[1]);
                int status = 200;
                string type;
                byte[] answer;
                try
                {
                    answer = Answer(url, Encoding.UTF8.GetString(body), out type);
                }
                catch (Exception e)
                {
                    // Any failure gives 400 with the exception's message as plain text, including
                    // an address no branch of Answer matches. The real services answer with their
                    // own codes and error documents, such as 404 for a missing tile.
                    status = 400;
                    type = "text/plain";
                    answer = Encoding.UTF8.GetBytes(e.Message);
                }
                // Each connection carries one request and is then closed, whatever the request
                // asked for. A client that keeps connections alive, as HTTP/1.1 servers allow,
                // must open a new one for its next request.
                var reply = Encoding.ASCII.GetBytes(string.Format("HTTP/1.0 {0} {1}\r\nContent-Type: {2}\r\nContent-Length: {3}\r\nConnection: close\r\n\r\n",
                                                                  status, status == 200 ? "OK" : "Bad Request", type, answer.Length));
                stream.Write(reply, 0, reply.Length);
                stream.Write(answer, 0, answer.Length);
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            for (int c = stream.ReadByte(); c >= 0 && c != '\n'; c = stream.ReadByte())
                if (c != '\r') line.Append((char)c);
            return line.ToString();
        }

        private static byte[] Answer(Uri url, string body, out string type)
        {
            var query = url.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                           .Select(p => p.Split(new[] { '=' }, 2))
                           .ToDictionary(p => Uri.UnescapeDataString(p[0]).ToLowerInvariant(), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
            var path = url.AbsolutePath.ToLowerInvariant();
            string value;

            if (url.Host.EndsWith("tile.openstreetmap.org"))
            {
                type = "image/png";
                return Draw(256, 256, "OSM " + url.AbsolutePath.Trim('/'), ImageFormat.Png);
            }
            if (path.EndsWith("/tile.ashx"))
            {
                type = "image/jpeg";
                return Draw(200, 200, string.Format("T{0} S{1} X{2} Y{3} Z{4}", query["t"], query["s"], query["x"], query["y"], query["z"]), ImageFormat.Jpeg);
            }
            if (query.TryGetValue("request", out value) && value.Equals("GetMap", StringComparison.OrdinalIgnoreCase))
            {
                // The image is always JPEG, whatever FORMAT the GetMap request names, where a WMS
                // server draws in the asked format.
                type = "image/jpeg";
                return Draw(int.Parse(query["width"]), int.Parse(query["height"]), (query.ContainsKey("layers") ? query["layers"] : "") + " " + query["bbox"], ImageFormat.Jpeg);
            }
            if (path.EndsWith("/api/0.6/map"))
            {
                type = "text/xml";
                return OsmMap(Numbers(query["bbox"], ','));
            }
            if (query.TryGetValue("latlonlist", out value))
            {
                type = "text/xml";
                return Forecast(value);
            }
            if (path.EndsWith("/servlet/com.esri.esrimap.esrimap"))
            {
                type = "text/xml";
                return ArcImsImage(url, body);
            }
            if (path.EndsWith("/mapserver"))
            {
                type = "text/xml";
                return MapServerSoap(body);
            }
            if (query.TryGetValue("location", out value) && value.Trim().Length > 0)
            {
                type = "text/xml";
                return Geocode(value);
            }
            throw new ArgumentException("No stand-in answers " + url);
        }

        private static double[] Numbers(string text, char separator)
        {
            return text.Split(separator).Select(n => double.Parse(n, Invariant)).ToArray();
        }

        /// <summary>An image of the asked size: a colour from its label, a border, a diagonal and the label.</summary>
        private static byte[] Draw(int width, int height, string label, ImageFormat format)
        {
            int hash = label.Aggregate(17, (h, c) => h * 31 + c) & 0xFFFFFF;
            using (var image = new Bitmap(width, height))
            using (var graphics = Graphics.FromImage(image))
            using (var font = new Font(FontFamily.GenericSansSerif, 10))
            using (var output = new MemoryStream())
            {
                graphics.Clear(Color.FromArgb(255, 128 + (hash & 0x7F), 128 + ((hash >> 8) & 0x7F), 128 + ((hash >> 16) & 0x7F)));
                graphics.DrawRectangle(Pens.Black, 0, 0, width - 1, height - 1);
                graphics.DrawLine(Pens.Gray, 0, 0, width, height);
                graphics.DrawString(label, font, Brushes.Black, new RectangleF(4, 4, width - 8, height - 8));
                image.Save(output, format);
                return output.ToArray();
            }
        }

        /// <summary>
        /// OSM XML for a box (west, south, east, north): a 3 by 3 grid of nodes, joined by
        /// residential ways along its rows and a footway along its middle column. Ids sit above
        /// 2^31, as real OSM ids do, and follow from the box.
        /// </summary>
        private static byte[] OsmMap(double[] box)
        {
            // Unlike the OSM API, the answer has no bounds element, and its nodes and ways carry
            // no version or changeset. Any box is answered, where the API refuses a box larger
            // than its area limit.
            long baseId = 5000000000L + (long)Math.Round((box[0] + 180) * 1000) * 1000000 + (long)Math.Round((box[1] + 90) * 1000) * 100;
            var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<osm version=\"0.6\" generator=\"stand-in\">\n");
            for (int row = 0; row < 3; row++)
                for (int col = 0; col < 3; col++)
                    xml.AppendFormat(Invariant, "  <node id=\"{0}\" lat=\"{1}\" lon=\"{2}\" timestamp=\"2009-01-01T00:00:00Z\" user=\"stand-in\"/>\n",
                                     baseId + row * 3 + col, box[1] + (box[3] - box[1]) * (row + 0.5) / 3, box[0] + (box[2] - box[0]) * (col + 0.5) / 3);
            for (int row = 0; row < 3; row++)
                Way(xml, baseId + 10 + row, "residential", baseId + row * 3, baseId + row * 3 + 1, baseId + row * 3 + 2);
            Way(xml, baseId + 20, "footway", baseId + 1, baseId + 4, baseId + 7);
            return Encoding.UTF8.GetBytes(xml.Append("</osm>\n").ToString());
        }

        private static void Way(StringBuilder xml, long id, string highway, params long[] nodes)
        {
            xml.AppendFormat(Invariant, "  <way id=\"{0}\" timestamp=\"2009-01-01T00:00:00Z\" user=\"stand-in\">\n", id);
            foreach (var node in nodes)
                xml.AppendFormat(Invariant, "    <nd ref=\"{0}\"/>\n", node);
            xml.AppendFormat("    <tag k=\"highway\" v=\"{0}\"/>\n  </way>\n", highway);
        }

        /// <summary>
        /// Forecast GML for "lat,lon lat,lon ..." points. Temperatures fall with latitude; points off
        /// the forecast grid (outside 20..55 N, 130..60 W) carry 9999, the service's missing value.
        /// </summary>
        private static byte[] Forecast(string latLonList)
        {
            var output = new MemoryStream();
            using (var xml = XmlWriter.Create(output, new XmlWriterSettings { Indent = true }))
            {
                xml.WriteStartElement("wfs", "FeatureCollection", "http://www.opengis.net/wfs");
                xml.WriteAttributeString("xmlns", "gml", null, "http://www.opengis.net/gml");
                xml.WriteAttributeString("xmlns", "app", null, "http://www.weather.gov/forecasts/xml/OGC_services");
                foreach (var point in latLonList.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => Numbers(p, ',')))
                {
                    double lat = point[0], lon = point[1];
                    bool onGrid = lat >= 20 && lat <= 55 && lon >= -130 && lon <= -60;
                    Func<double, string> value = v => (onGrid ? Math.Round(v) : 9999).ToString(Invariant);
                    xml.WriteStartElement("gml", "featureMember", null);
                    xml.WriteStartElement("app", "Forecast_Gml2Point", null);
                    xml.WriteStartElement("gml", "pointProperty", null);
                    xml.WriteStartElement("gml", "Point", null);
                    xml.WriteElementString("gml", "coordinates", null, string.Format(Invariant, "{0},{1}", lon, lat));
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                    xml.WriteElementString("app", "maximumTemperature", null, value(110 - 1.5 * lat));
                    xml.WriteElementString("app", "minimumTemperature", null, value(90 - 1.5 * lat));
                    xml.WriteElementString("app", "probOfPrecip12hourly", null, value(Math.Abs(lon) % 100));
                    xml.WriteElementString("app", "rainAmount6Hourly", null, onGrid ? (Math.Abs(lon) % 100 / 100).ToString("0.00", Invariant) : "9999");
                    xml.WriteElementString("app", "windSpeed", null, value(Math.Abs(lat - 30) / 2));
                    xml.WriteElementString("app", "windDirection", null, value((Math.Abs(lon) * 7) % 360));
                    xml.WriteElementString("app", "weatherPhrase", null, Math.Abs(lon) % 100 > 50 ? "Chance Rain" : "Sunny");
                    xml.WriteEndElement();
                    xml.WriteEndElement();
                }
                xml.WriteEndElement();
            }
            return output.ToArray();
        }

        /// <summary>
        /// The map server's SOAP operations: GetDefaultMapName, and ExportMapImage drawing a JPEG of
        /// the asked size for the asked extent, which it gives back as the image's extent.
        /// </summary>
        private static byte[] MapServerSoap(string envelope)
        {
            var request = new XmlDocument();
            request.LoadXml(envelope);
            var operation = (XmlElement)request.DocumentElement.FirstChild.FirstChild;
            Func<string, string> text = name => operation.GetElementsByTagName(name, operation.NamespaceURI)[0].InnerText;
            string result;
            // Any operation other than GetDefaultMapName is answered as ExportMapImage. Its
            // parameters are looked up by tag name, where the map server has further operations,
            // each with its own answer.
            if (operation.LocalName == "GetDefaultMapName")
                result = "<Result>Layers</Result>";
            else
            {
                string extent = string.Format("<XMin>{0}</XMin><YMin>{1}</YMin><XMax>{2}</XMax><YMax>{3}</YMax>", text("XMin"), text("YMin"), text("XMax"), text("YMax"));
                var image = Draw(int.Parse(text("ImageWidth")), int.Parse(text("ImageHeight")), "NAIP " + extent, ImageFormat.Jpeg);
                result = string.Format("<Result><ImageData>{0}</ImageData><Extent xsi:type=\"EnvelopeN\">{1}</Extent></Result>", Convert.ToBase64String(image), extent);
            }
            return Encoding.UTF8.GetBytes(string.Format(
                "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"><soap:Body><{0}Response xmlns=\"{1}\">{2}</{0}Response></soap:Body></soap:Envelope>",
                operation.LocalName, operation.NamespaceURI, result));
        }

        /// <summary>
        /// The answer to an ArcIMS GET_IMAGE request: the asked envelope, and the address of an
        /// image of the asked size for it (drawn like a WMS GetMap when fetched).
        /// </summary>
        private static byte[] ArcImsImage(Uri url, string arcXml)
        {
            var request = new XmlDocument();
            request.LoadXml(arcXml);
            var envelope = (XmlElement)request.SelectSingleNode("//PROPERTIES/ENVELOPE");
            var size = (XmlElement)request.SelectSingleNode("//PROPERTIES/IMAGESIZE");
            var box = string.Join(",", new[] { "minx", "miny", "maxx", "maxy" }.Select(envelope.GetAttribute));
            var image = string.Format("http://{0}/output/image.jpg?request=GetMap&amp;width={1}&amp;height={2}&amp;bbox={3}", url.Host, size.GetAttribute("width"), size.GetAttribute("height"), box);
            return Encoding.UTF8.GetBytes(string.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?><ARCXML version=\"1.1\"><RESPONSE><IMAGE>{0}<OUTPUT url=\"{1}\"/></IMAGE></RESPONSE></ARCXML>",
                                                        envelope.OuterXml, image));
        }

        /// <summary>
        /// A geocode for an address: a point in the contiguous United States that follows from the
        /// address text, the same text always giving the same point.
        /// </summary>
        private static byte[] Geocode(string address)
        {
            // Any non-blank text gets a point, where a geocoding service returns no result for an
            // address it cannot match.
            uint hash = address.Trim().ToLowerInvariant().Aggregate(2166136261u, (h, c) => (h ^ c) * 16777619u);
            double lat = 25 + (hash % 10000) / 10000.0 * 24, lon = -124 + (hash / 10000 % 10000) / 10000.0 * 57;
            return Encoding.UTF8.GetBytes(string.Format(Invariant,
                "<?xml version=\"1.0\"?>\n<ResultSet><Result><Address>{0}</Address><Latitude>{1:0.000000}</Latitude><Longitude>{2:0.000000}</Longitude></Result></ResultSet>\n",
                System.Security.SecurityElement.Escape(address), lat, lon));
        }
    }
}
