/*
 * Stand-in for the data portal (its catalogue and its GeoServer WFS; the real one can't be had).
 * The catalogue has, for each 10-degree region, a water-body entry served as WFS (layer
 * depiction:test:water) and an elevation entry served as WCS, and the flood hazard entry 355952
 * (WFS layer depiction:test:flood). The WFS lists its layers in its capabilities and answers
 * GetFeature with GML 2 built from the requested box: one lake or flood zone, the middle ninth of
 * the box, named after the box's region.
 *   catalog/auth/?request=GetEntries&bbox=left,bottom,right,top   entries of the regions the box touches
 *   catalog/auth/?request=GetEntry&id=ID                          one entry
 *   geoserver/wfs/?request=GetCapabilities
 *   geoserver/wfs/?request=GetFeature&typeName=NAME&bbox=left,bottom,right,top
 *   geoserver/wcs/?request=GetCoverage&...   (CoverageStandIn)
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml.Linq;

namespace DepictionWebService
{
    public class PortalStandIn
    {
        public const string ElevationEntry = "elevation-";
        public const string WaterEntry = "water-";
        public const string WaterLayer = "depiction:test:water";
        public const string FloodEntry = "355952";
        public const string FloodLayer = "depiction:test:flood";
        private static readonly XNamespace gml = "http://www.opengis.net/gml";
        private static readonly XNamespace wfs = "http://www.opengis.net/wfs";
        private static readonly XNamespace depiction = "http://www.mapstory.example/portal";
        private readonly string prefix;

        public PortalStandIn(string prefix)
        {
            this.prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
        }

        public byte[] Answer(Uri url, out string contentType)
        {
            var query = HttpUtility.ParseQueryString(url.Query);
            if (url.AbsolutePath.TrimEnd('/').EndsWith("geoserver/wcs") && (query["request"] ?? "").ToLowerInvariant() == "getcoverage")
            {
                contentType = "image/tiff";
                return CoverageStandIn.GetCoverage(Box(query["bbox"]), int.Parse(query["width"] ?? "100"), int.Parse(query["height"] ?? "100"));
            }
            var answer = AnswerXml(url, query, out contentType);
            return answer == null ? null : Encoding.UTF8.GetBytes(answer);
        }

        private string AnswerXml(Uri url, NameValueCollection query, out string contentType)
        {
            contentType = "text/xml";
            var path = url.AbsolutePath.TrimEnd('/');
            var request = (query["request"] ?? "").ToLowerInvariant();
            if (path.EndsWith("catalog/auth") && request == "getentries")
            {
                var box = Box(query["bbox"]);
                var codes = WebServiceStandIn.RegionCodes(box[3], box[0], box[1], box[2]);
                return new XElement("entries", codes.SelectMany(c => new[] { Entry(WaterEntry + c), Entry(ElevationEntry + c) })).ToString();
            }
            if (path.EndsWith("catalog/auth") && request == "getentry")
                return (Entry(query["id"]) ?? new XElement("entries")).ToString();
            // The capabilities name only the two fixed layers, each with the whole-world box, and
            // always come as version 1.0.0 whatever VERSION asks; GeoServer lists its configured
            // layers and answers in the version asked for.
            if (path.EndsWith("geoserver/wfs") && request == "getcapabilities")
                return Capabilities(new Uri(url, url.AbsolutePath).ToString()).ToString();
            // Only typeName and bbox are read here: MAXFEATURES, OUTPUTFORMAT and FILTER are
            // ignored, so a filtered request that sends no bbox gets a feature built from the box
            // 0,0,0,0. GeoServer honours all of these parameters.
            if (path.EndsWith("geoserver/wfs") && request == "getfeature")
                return Features(query["typeName"], Box(query["bbox"])).ToString();
            // Any other request gets null rather than the OGC service exception report that
            // GeoServer sends back.
            return null;
        }

        private XElement Entry(string id)
        {
            id = id ?? "";
            var water = id.StartsWith(WaterEntry);
            var flood = id == FloodEntry;
            var code = id.Substring(id.IndexOf('-') + 1);
            if (!flood && (!(water || id.StartsWith(ElevationEntry)) || WebServiceStandIn.ParseRegionCode(code) == null)) return null;
            return new XElement("entry", new XAttribute("id", id),
                new XAttribute("title", flood ? "Flood hazard zones" : (water ? "Water bodies " : "Elevation ") + code),
                new XAttribute("service", water || flood ? "WFS" : "WCS"),
                new XAttribute("url", prefix + (water || flood ? "geoserver/wfs/" : "geoserver/wcs/")),
                new XAttribute("layer", flood ? FloodLayer : water ? WaterLayer : "depiction:test:elevation"),
                new XAttribute("elementType", flood ? "Depiction.Plugin.Image" : water ? "Depiction.Plugin.WaterBody" : "Depiction.Plugin.Elevation"));
        }

        private static XElement Capabilities(string address)
        {
            var get = new XElement(wfs + "DCPType", new XElement(wfs + "HTTP", new XElement(wfs + "Get", new XAttribute("onlineResource", address + "?"))));
            return new XElement(wfs + "WFS_Capabilities", new XAttribute("version", "1.0.0"),
                new XElement(wfs + "Service", new XElement(wfs + "Name", "WFS"), new XElement(wfs + "Title", "Portal"), new XElement(wfs + "OnlineResource", address)),
                new XElement(wfs + "Capability", new XElement(wfs + "Request",
                    new XElement(wfs + "GetCapabilities", get),
                    new XElement(wfs + "GetFeature", new XElement(wfs + "ResultFormat", new XElement(wfs + "GML2")), new XElement(get)))),
                new XElement(wfs + "FeatureTypeList", new[] { WaterLayer, FloodLayer }.Select(layer => new XElement(wfs + "FeatureType",
                    new XElement(wfs + "Name", layer), new XElement(wfs + "Title", layer == WaterLayer ? "Water bodies" : "Flood hazard zones"), new XElement(wfs + "SRS", "EPSG:4326"),
                    new XElement(wfs + "LatLongBoundingBox", new XAttribute("minx", -180), new XAttribute("miny", -90), new XAttribute("maxx", 180), new XAttribute("maxy", 90))))));
        }

        private static double[] Box(string bbox)
        {
            return (bbox ?? "0,0,0,0").Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        }

        private static XElement Features(string typeName, double[] box)
        {
            double left = box[0], bottom = box[1], width = box[2] - box[0], height = box[3] - box[1];
            var ring = new[] { new[] { 1, 1 }, new[] { 2, 1 }, new[] { 2, 2 }, new[] { 1, 2 }, new[] { 1, 1 } }
                .Select(p => string.Format(CultureInfo.InvariantCulture, "{0},{1}", left + width * p[0] / 3, bottom + height * p[1] / 3));
            var code = WebServiceStandIn.RegionCodes(bottom + height / 2, left + width / 2, bottom + height / 2, left + width / 2)[0];
            var layer = (typeName ?? "feature").Split(':').Last();
            return new XElement(wfs + "FeatureCollection",
                new XAttribute(XNamespace.Xmlns + "gml", gml), new XAttribute(XNamespace.Xmlns + "wfs", wfs), new XAttribute(XNamespace.Xmlns + "depiction", depiction),
                new XElement(gml + "featureMember",
                    new XElement(depiction + layer,
                        new XElement(depiction + "laname", (typeName == FloodLayer ? "Flood zone " : "Lake ") + code),
                        new XElement(depiction + "the_geom",
                            new XElement(gml + "Polygon", new XAttribute("srsName", "EPSG:4326"),
                                new XElement(gml + "outerBoundaryIs", new XElement(gml + "LinearRing",
                                    new XElement(gml + "coordinates", string.Join(" ", ring)))))))));
        }
    }
}
