/*
 * Reads a GML feature collection (as OGR, the WFS servers and the file providers write it) into
 * features: each feature member's simple child elements become string fields, its first GML
 * geometry a NetTopologySuite geometry. Only features whose geometry touches the region are kept;
 * a feature without geometry is kept too, as an element that is not geocoded. GML 2, 3.1 and 3.2
 * are read (a MultiSurface as a MultiPolygon, a MultiCurve as a MultiLineString); coordinates in an
 * EPSG:4326 named by URN or URL come latitude first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Depiction.API;
using Depiction.API.ValueObject;
using NetTopologySuite.Geometries;
using NetTopologySuite.Geometries.Utilities;
using NetTopologySuite.IO.GML2;

namespace Depiction.DomainModel.Data
{
    public class OgrFeature
    {
        public OgrFeature(string layerName)
        {
            LayerName = layerName;
            Fields = new Dictionary<string, string>();
        }

        public string LayerName { get; private set; }
        public Dictionary<string, string> Fields { get; private set; }
        public Geometry OgrGeometry { get; set; }
    }

    public class OgrLayerParserUtility
    {
        private const string GmlNamespace = "http://www.opengis.net/gml";
        private const string Gml32Namespace = "http://www.opengis.net/gml/3.2";
        private static readonly string[] geometryNames = { "Point", "LineString", "Polygon", "MultiPoint", "MultiLineString", "MultiPolygon", "MultiGeometry", "GeometryCollection", "MultiSurface", "MultiCurve" };

        public List<OgrFeature> GetFeaturesFromGmlFile(string gmlFile, BoundingBox region, string sourceName)
        {
            XDocument document;
            try
            {
                document = XDocument.Load(gmlFile);
            }
            catch (XmlException e)
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("Could not read the GML from {0}: {1}", sourceName, e.Message));
                return new List<OgrFeature>();
            }
            foreach (var element in document.Descendants().Where(e => e.Name.NamespaceName == Gml32Namespace).ToList())
                element.Name = XName.Get(element.Name.LocalName, GmlNamespace);
            var regionGeometry = region == null ? null
                : new GeometryFactory().ToGeometry(new Envelope(region.Left, region.Right, region.Bottom, region.Top));
            // gml:featureMember(s), or the writer's own (GDAL's GML 3 writes ogr:featureMember)
            var members = document.Descendants().Where(e => e.Name.LocalName == "featureMember" || e.Name.LocalName == "featureMembers").Elements();
            return members.Select(ReadFeature)
                .Where(f => regionGeometry == null || f.OgrGeometry == null || regionGeometry.Intersects(f.OgrGeometry))
                .ToList();
        }

        private static OgrFeature ReadFeature(XElement member)
        {
            var feature = new OgrFeature(XmlConvert.DecodeName(member.Name.LocalName));
            foreach (var child in member.Elements())
            {
                if (child.Name.NamespaceName == GmlNamespace)
                    continue;
                var geometryElement = child.DescendantsAndSelf().FirstOrDefault(IsGeometry);
                if (geometryElement != null)
                {
                    if (feature.OgrGeometry == null)
                        feature.OgrGeometry = ReadGeometry(geometryElement);
                }
                else if (!child.HasElements)
                    feature.Fields[XmlConvert.DecodeName(child.Name.LocalName)] = child.Value;
            }
            return feature;
        }

        private static bool IsGeometry(XElement element)
        {
            return element.Name.NamespaceName == GmlNamespace && geometryNames.Contains(element.Name.LocalName);
        }

        private static Geometry ReadGeometry(XElement geometryElement)
        {
            // the GML reader knows the elements by their "gml" prefix, and GML 2's multi-geometries only
            XNamespace gml = GmlNamespace;
            var copy = new XElement(geometryElement);
            if (copy.Name.LocalName == "MultiSurface")
                copy = new XElement(gml + "MultiPolygon", copy.Descendants(gml + "Polygon").Select(p => new XElement(gml + "polygonMember", p)));
            if (copy.Name.LocalName == "MultiCurve")
                copy = new XElement(gml + "MultiLineString", copy.Descendants(gml + "LineString").Select(l => new XElement(gml + "lineStringMember", l)));
            copy.SetAttributeValue(XNamespace.Xmlns + "gml", GmlNamespace);
            if (copy.Name.LocalName == "MultiGeometry")
                copy.Name = XName.Get("GeometryCollection", GmlNamespace);
            var geometry = new GMLReader().Read(copy.ToString(SaveOptions.DisableFormatting));
            // "urn:ogc:def:crs:EPSG::4326" and "http://www.opengis.net/def/crs/EPSG/0/4326" put latitude first
            var srsName = (string)geometryElement.AncestorsAndSelf().Attributes("srsName").FirstOrDefault() ?? "";
            return srsName.EndsWith("4326") && (srsName.StartsWith("urn:") || srsName.Contains("/def/crs/")) ? AffineTransformation.ReflectionInstance(1, 1).Transform(geometry) : geometry;
        }
    }
}
