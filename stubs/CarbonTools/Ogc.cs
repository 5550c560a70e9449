/*
 * Stand-in for the CarbonTools geodata SDK, which is not served: only the members the program
 * calls. This file holds the OGC web service client: GetCapabilities of a WFS (versions 1.0.0 and
 * 1.1.0: feature types with their titles and bounding boxes, and the GetFeature addresses) or a
 * WMS (named layers with their titles and styles, the GetMap address and image formats) and
 * GetFeature in a bounding box, answered as GML and read into features, all over HTTP with
 * optional basic authentication.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using CarbonTools.Content.Features;
using CarbonTools.Content.OGC.GML;
using CarbonTools.Data;
using NetTopologySuite.IO.GML2;

namespace CarbonTools.Content.OGC
{
    public enum OGCServiceTypes
    {
        WFS,
        WMS,
        WCS
    }

    internal static class Http
    {
        /// <summary>The document at the address with the parameters added to its query.</summary>
        public static XDocument Get(Uri address, IEnumerable<KeyValuePair<string, string>> parameters, NetworkCredential credentials)
        {
            var url = new StringBuilder(address.ToString());
            char separator = address.Query.Length > 1 ? '&' : '?';
            if (address.Query.Length > 1 && url[url.Length - 1] == '&') separator = '\0';
            foreach (var p in parameters)
            {
                if (separator != '\0') url.Append(separator);
                url.Append(p.Key).Append('=').Append(Uri.EscapeDataString(p.Value));
                separator = '&';
            }
            try
            {
                using (var client = new WebClient())
                {
                    if (credentials != null && !string.IsNullOrEmpty(credentials.UserName))
                        client.Headers[HttpRequestHeader.Authorization] = "Basic " +
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials.UserName + ":" + credentials.Password));
                    return XDocument.Parse(client.DownloadString(url.ToString()));
                }
            }
            catch (Exception e)
            {
                throw new CarbonToolsException(string.Format("Request to {0} failed: {1}", url, e.Message), e);
            }
        }
    }
}

namespace CarbonTools.Content.OGC.Capabilities
{
    public class SourceOGCCapabilities
    {
        public Uri Address { get; set; }
        public OGCServiceTypes ServiceType { get; set; }
        public string Version { get; set; }
        public NetworkCredential Credentials { get; set; }
    }

    public class LayerItem
    {
        public string Name { get; set; }
        public string Title { get; set; }
    }

    public class LayerItemWFS : LayerItem
    {
        internal BoundingBox[] BoundingBoxes { get; set; }
        public BoundingBox LLBoundingBox { get; set; }

        /// <summary>The layer's bounding boxes; null when it gives none.</summary>
        public BoundingBox[] GetBoundingBoxes()
        {
            return BoundingBoxes;
        }
    }

    public class LayerItemWMS : LayerItem
    {
        internal readonly List<MapStyle> Styles = new List<MapStyle>();

        public List<MapStyle> GetStyles()
        {
            return Styles;
        }
    }

    public class MapStyle
    {
        public string Name { get; set; }
    }

    public class RequestItem
    {
        internal readonly List<Tuple<string, string, string>> Resources = new List<Tuple<string, string, string>>();

        public string Name { get; set; }

        /// <summary>The formats the operation answers in (a WMS GetMap's image formats).</summary>
        public List<string> Formats { get; } = new List<string>();

        /// <summary>The address for the protocol ("HTTP") and method ("GET", "POST"); null when there is none.</summary>
        public string GetDCPOnlineResource(string protocol, string method)
        {
            var resource = Resources.FirstOrDefault(r => string.Equals(r.Item1, protocol, StringComparison.OrdinalIgnoreCase)
                                                         && string.Equals(r.Item2, method, StringComparison.OrdinalIgnoreCase));
            return resource == null ? null : resource.Item3;
        }
    }

    public class RequestItemList : List<RequestItem>
    {
        public RequestItem Find(string name)
        {
            return this.FirstOrDefault(r => r.Name == name);
        }
    }

    public class DataOGCCapabilities
    {
        public DataOGCCapabilities()
        {
            LayerItems = new List<LayerItem>();
            RequestItems = new RequestItemList();
        }

        public List<LayerItem> LayerItems { get; private set; }
        public RequestItemList RequestItems { get; private set; }
    }

    public class HandlerOGCCapabilities : Handler
    {
        private readonly SourceOGCCapabilities source;

        public HandlerOGCCapabilities(SourceOGCCapabilities source)
        {
            this.source = source;
        }

        public void GetCapabilities()
        {
            var parameters = new Dictionary<string, string> { { "SERVICE", source.ServiceType.ToString() }, { "REQUEST", "GetCapabilities" } };
            if (!string.IsNullOrEmpty(source.Version))
                parameters.Add("VERSION", source.Version);
            Run(() => Read(Http.Get(source.Address, parameters, source.Credentials)));
        }

        private static DataOGCCapabilities Read(XDocument document)
        {
            var data = new DataOGCCapabilities();
            foreach (var type in document.Descendants().Where(e => e.Name.LocalName == "FeatureType"))
            {
                var layer = new LayerItemWFS { Name = Child(type, "Name"), Title = Child(type, "Title") };
                var latLong = type.Elements().FirstOrDefault(e => e.Name.LocalName == "LatLongBoundingBox");
                var wgs84 = type.Elements().FirstOrDefault(e => e.Name.LocalName == "WGS84BoundingBox");
                if (latLong != null)
                    layer.LLBoundingBox = Box(Number(latLong, "minx"), Number(latLong, "miny"), Number(latLong, "maxx"), Number(latLong, "maxy"));
                else if (wgs84 != null)
                {
                    var lower = Numbers(Child(wgs84, "LowerCorner"));
                    var upper = Numbers(Child(wgs84, "UpperCorner"));
                    layer.LLBoundingBox = Box(lower[0], lower[1], upper[0], upper[1]);
                }
                if (layer.LLBoundingBox != null)
                    layer.BoundingBoxes = new[] { layer.LLBoundingBox };
                data.LayerItems.Add(layer);
            }
            // WMS: Capability/Layer/.../Layer with a Name, its Title and Style/Name
            foreach (var layerElement in document.Descendants().Where(e => e.Name.LocalName == "Layer" && Child(e, "Name") != null))
            {
                var layer = new LayerItemWMS { Name = Child(layerElement, "Name"), Title = Child(layerElement, "Title") };
                foreach (var style in layerElement.Elements().Where(e => e.Name.LocalName == "Style"))
                    layer.Styles.Add(new MapStyle { Name = Child(style, "Name") });
                data.LayerItems.Add(layer);
            }
            // WFS 1.0.0 and WMS: Capability/Request/<name>/DCPType/HTTP/Get|Post@onlineResource
            var request = document.Descendants().FirstOrDefault(e => e.Name.LocalName == "Request" && e.Parent != null && e.Parent.Name.LocalName == "Capability");
            if (request != null)
                foreach (var operation in request.Elements())
                    data.RequestItems.Add(Operation(operation.Name.LocalName, operation, "onlineResource"));
            // WFS 1.1.0: OperationsMetadata/Operation[@name]/DCP/HTTP/Get|Post@xlink:href
            foreach (var operation in document.Descendants().Where(e => e.Name.LocalName == "Operation" && e.Attribute("name") != null))
                data.RequestItems.Add(Operation(operation.Attribute("name").Value, operation, "href"));
            return data;
        }

        private static RequestItem Operation(string name, XElement operation, string addressAttribute)
        {
            var item = new RequestItem { Name = name };
            item.Formats.AddRange(operation.Elements().Where(e => e.Name.LocalName == "Format").Select(e => e.Value.Trim()));
            foreach (var method in operation.Descendants().Where(e => e.Parent != null && e.Parent.Name.LocalName == "HTTP"))
            {
                var address = method.Attributes().FirstOrDefault(a => a.Name.LocalName == addressAttribute);
                if (address != null)
                    item.Resources.Add(Tuple.Create("HTTP", method.Name.LocalName.ToUpperInvariant(), address.Value));
            }
            return item;
        }

        private static string Child(XElement e, string name)
        {
            var child = e.Elements().FirstOrDefault(c => c.Name.LocalName == name);
            return child == null ? null : child.Value.Trim();
        }

        private static double Number(XElement e, string attribute)
        {
            return double.Parse(e.Attribute(attribute).Value, CultureInfo.InvariantCulture);
        }

        private static double[] Numbers(string text)
        {
            return text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        private static BoundingBox Box(double minX, double minY, double maxX, double maxY)
        {
            var box = new BoundingBox();
            box.Set(minX, minY, maxX, maxY);
            return box;
        }
    }
}

namespace CarbonTools.Content.OGC.WFS
{
    public class WFSLayerType
    {
        public WFSLayerType(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class SourceWFS
    {
        public SourceWFS()
        {
            Layers = new List<WFSLayerType>();
            MaxFeatures = -1;
        }

        public Uri Address { get; set; }
        public BoundingBox BBox { get; set; }
        public GmlVersions Format { get; set; }
        public bool UseBoundingBoxFilter { get; set; }
        public int MaxFeatures { get; set; }
        public string FilterProperty { get; set; }
        public List<WFSLayerType> Layers { get; private set; }
        public NetworkCredential Credentials { get; set; }
    }

    public class HandlerWFS : Handler
    {
        private const string GmlNamespace = "http://www.opengis.net/gml";
        private readonly SourceWFS source;

        public HandlerWFS(SourceWFS source)
        {
            this.source = source;
        }

        /// <summary>Kept for the caller; features are always read without the server's schema.</summary>
        public bool UseSchema { get; set; }

        /// <summary>
        /// Asks for the source's layers (GML 2, or SVG when asked), inside the bounding box when
        /// the filter is on: through an OGC filter on FilterProperty when it is set, else BBOX.
        /// </summary>
        public void GetFeature()
        {
            var parameters = new Dictionary<string, string>
            {
                { "SERVICE", "WFS" }, { "VERSION", "1.0.0" }, { "REQUEST", "GetFeature" },
                { "TYPENAME", string.Join(",", source.Layers.Select(l => l.Name)) },
                { "OUTPUTFORMAT", source.Format == GmlVersions.SVG10 ? "SVG" : source.Format == GmlVersions.GML3 ? "GML3" : "GML2" }
            };
            if (source.MaxFeatures > 0)
                parameters.Add("MAXFEATURES", source.MaxFeatures.ToString(CultureInfo.InvariantCulture));
            if (source.UseBoundingBoxFilter && source.BBox != null)
            {
                var b = source.BBox;
                string corners = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", b.MinX, b.MinY, b.MaxX, b.MaxY);
                if (string.IsNullOrEmpty(source.FilterProperty))
                    parameters.Add("BBOX", corners);
                else
                    parameters.Add("FILTER", string.Format(CultureInfo.InvariantCulture,
                        "<Filter xmlns=\"http://www.opengis.net/ogc\" xmlns:gml=\"{0}\"><BBOX><PropertyName>{1}</PropertyName><gml:Box><gml:coordinates>{2},{3} {4},{5}</gml:coordinates></gml:Box></BBOX></Filter>",
                        GmlNamespace, source.FilterProperty, b.MinX, b.MinY, b.MaxX, b.MaxY));
            }
            Run(() => Read(Http.Get(source.Address, parameters, source.Credentials)));
        }

        /// <summary>Features of a GML feature collection; Features is null when the answer is not one.</summary>
        private static DataFeatures Read(XDocument document)
        {
            if (document.Root == null || document.Root.Name.LocalName != "FeatureCollection")
                return new DataFeatures();
            var features = new ItemList();
            var members = document.Root.Elements().Where(e => e.Name.NamespaceName == GmlNamespace && e.Name.LocalName.StartsWith("featureMember")).SelectMany(e => e.Elements());
            foreach (var feature in members)
            {
                var member = new ItemMember { Name = feature.Name.LocalName, Prefix = feature.GetPrefixOfNamespace(feature.Name.Namespace) };
                foreach (var child in feature.Elements().Where(c => c.Name.NamespaceName != GmlNamespace))
                {
                    var geometry = child.Elements().FirstOrDefault(g => g.Name.NamespaceName == GmlNamespace);
                    if (geometry == null)
                    {
                        member.Items.Add(new ItemElement { Name = child.Name.LocalName, Value = child.Value.Trim() });
                        continue;
                    }
                    var property = new ItemMember { Name = child.Name.LocalName, Prefix = child.GetPrefixOfNamespace(child.Name.Namespace) };
                    var copy = new XElement(geometry);
                    copy.SetAttributeValue(XNamespace.Xmlns + "gml", GmlNamespace);
                    property.Items.Add(new ItemGeometry { Name = geometry.Name.LocalName, GeometryObject = new GMLReader().Read(copy.ToString(SaveOptions.DisableFormatting)) });
                    member.Items.Add(property);
                }
                features.Add(member);
            }
            return new DataFeatures { Features = features };
        }
    }
}
