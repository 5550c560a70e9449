/*
 * Stand-in for the CarbonTools geodata SDK, which is not served: only the members the program
 * calls. This file holds the file readers and the GML writer: KML (or the first KML inside a KMZ)
 * read into one member for each folder, holding its placemarks with their name, description,
 * extended data and geometry; a shapefile read through NetTopologySuite.IO.Esri.Shapefile into one
 * member a record; and features written out as a GML 2 feature collection through
 * NetTopologySuite's GML writer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using CarbonTools.Content.Features;
using CarbonTools.Data;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.GML2;

namespace CarbonTools.Content.GoogleEarth.KmlKmz
{
    public class SourceKmlKmz
    {
        public string URI { get; set; }
    }

    public class HandlerKmlKmz : Handler
    {
        private static readonly GeometryFactory factory = new GeometryFactory();
        private readonly SourceKmlKmz source;

        public HandlerKmlKmz(SourceKmlKmz source)
        {
            this.source = source;
        }

        public void ReadFile()
        {
            Run(() => Read(Load(source.URI)));
        }

        private static XDocument Load(string path)
        {
            if (!string.Equals(Path.GetExtension(path), ".kmz", StringComparison.OrdinalIgnoreCase))
                return XDocument.Load(path);
            using (var zip = ZipFile.OpenRead(path))
            {
                var entry = zip.Entries.FirstOrDefault(e => e.FullName.EndsWith(".kml", StringComparison.OrdinalIgnoreCase));
                if (entry == null)
                    throw new CarbonToolsException("No KML document in " + path, null);
                using (var stream = entry.Open())
                    return XDocument.Load(stream);
            }
        }

        private static DataFeatures Read(XDocument document)
        {
            var features = new ItemList();
            foreach (var folder in document.Descendants().Where(e => e.Elements().Any(IsPlacemark)))
            {
                var member = new ItemMember { Name = Child(folder, "name") ?? folder.Name.LocalName };
                foreach (var placemark in folder.Elements().Where(IsPlacemark))
                    member.Items.Add(ReadPlacemark(placemark));
                features.Add(member);
            }
            return new DataFeatures { Features = features };
        }

        private static bool IsPlacemark(XElement e)
        {
            return e.Name.LocalName == "Placemark";
        }

        private static string Child(XElement e, string name)
        {
            var child = e.Elements().FirstOrDefault(c => c.Name.LocalName == name);
            return child == null ? null : child.Value.Trim();
        }

        private static ItemMember ReadPlacemark(XElement placemark)
        {
            var member = new ItemMember { Name = placemark.Name.LocalName };
            foreach (var name in new[] { "name", "description" })
                if (Child(placemark, name) != null)
                    member.Items.Add(new ItemElement { Name = name, Value = Child(placemark, name) });
            foreach (var data in placemark.Descendants().Where(e => (e.Name.LocalName == "Data" || e.Name.LocalName == "SimpleData") && e.Attribute("name") != null))
                member.Items.Add(new ItemElement { Name = data.Attribute("name").Value, Value = data.Name.LocalName == "Data" ? Child(data, "value") : data.Value.Trim() });
            var geometryElement = placemark.Elements().FirstOrDefault(e => ReadGeometry(e) != null);
            if (geometryElement != null)
            {
                var geometryMember = new ItemMember { Name = geometryElement.Name.LocalName };
                geometryMember.Items.Add(new ItemGeometry { Name = geometryElement.Name.LocalName, GeometryObject = ReadGeometry(geometryElement) });
                member.Items.Add(geometryMember);
            }
            return member;
        }

        private static Geometry ReadGeometry(XElement e)
        {
            switch (e.Name.LocalName)
            {
                case "Point":
                    return factory.CreatePoint(Coordinates(e)[0]);
                case "LineString":
                    return factory.CreateLineString(Coordinates(e));
                case "LinearRing":
                    return factory.CreateLinearRing(Coordinates(e));
                case "Polygon":
                    var outer = e.Elements().First(c => c.Name.LocalName == "outerBoundaryIs");
                    var holes = e.Elements().Where(c => c.Name.LocalName == "innerBoundaryIs");
                    return factory.CreatePolygon(factory.CreateLinearRing(Coordinates(outer)), holes.Select(h => factory.CreateLinearRing(Coordinates(h))).ToArray());
                case "MultiGeometry":
                    return factory.BuildGeometry(e.Elements().Select(ReadGeometry).Where(g => g != null).ToList());
                default:
                    return null;
            }
        }

        /// <summary>The "lon,lat[,alt]" tuples of the first coordinates element under e.</summary>
        private static Coordinate[] Coordinates(XElement e)
        {
            var text = e.Descendants().First(c => c.Name.LocalName == "coordinates").Value;
            return text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                       .Select(t => t.Split(',').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray())
                       .Select(v => new Coordinate(v[0], v[1])).ToArray();
        }
    }
}

namespace CarbonTools.Content.ESRI.Shape
{
    public class SourceShapeFile
    {
        public string FileName { get; set; }
    }

    public class HandlerShapeFile : Handler
    {
        private readonly SourceShapeFile source;

        public HandlerShapeFile(SourceShapeFile source)
        {
            this.source = source;
        }

        public void ReadFile()
        {
            Run(Read);
        }

        private object Read()
        {
            var features = new ItemList();
            string name = Path.GetFileNameWithoutExtension(source.FileName);
            foreach (var feature in NetTopologySuite.IO.Esri.Shapefile.ReadAllFeatures(source.FileName))
            {
                var member = new ItemMember { Name = name };
                foreach (var attribute in feature.Attributes.GetNames())
                    member.Items.Add(new ItemElement { Name = attribute, Value = Convert.ToString(feature.Attributes[attribute], CultureInfo.InvariantCulture) });
                if (feature.Geometry != null && !feature.Geometry.IsEmpty)
                {
                    var geometryMember = new ItemMember { Name = "the_geom" };
                    geometryMember.Items.Add(new ItemGeometry { Name = feature.Geometry.GeometryType, GeometryObject = feature.Geometry });
                    member.Items.Add(geometryMember);
                }
                features.Add(member);
            }
            return new DataFeatures { Features = features };
        }
    }
}

namespace CarbonTools.Content.OGC.GML
{
    public enum GmlVersions
    {
        GML2,
        GML3,
        SVG10
    }

    public static class FeaturesToGML
    {
        public const string FeatureNamespace = "http://www.carbontools.example/features";
        private const string GmlNamespace = "http://www.opengis.net/gml";

        /// <summary>
        /// The features as a GML 2 feature collection; null when there are none to write. A
        /// member holding elements or a geometry (directly or in a property member) is a feature;
        /// any other member is searched for features.
        /// </summary>
        public static XmlDocument GetGML(DataFeatures features)
        {
            if (features == null || features.Features == null)
                return null;
            var document = new XmlDocument();
            using (var writer = document.CreateNavigator().AppendChild())
            {
                writer.WriteStartElement("ct", "FeatureCollection", FeatureNamespace);
                writer.WriteAttributeString("xmlns", "gml", null, GmlNamespace);
                foreach (var member in features.Features.OfType<ItemMember>())
                    Write(member, writer);
                writer.WriteEndElement();
            }
            return document;
        }

        private static bool IsFeature(ItemMember member)
        {
            return member.Items.Any(i => i is ItemElement || i is ItemGeometry || (i is ItemMember && ((ItemMember)i).Items.Any(j => j is ItemGeometry)));
        }

        private static void Write(ItemMember member, XmlWriter writer)
        {
            if (!IsFeature(member))
            {
                foreach (var child in member.Items.OfType<ItemMember>())
                    Write(child, writer);
                return;
            }
            writer.WriteStartElement("featureMember", GmlNamespace);
            writer.WriteStartElement("ct", XmlConvert.EncodeLocalName(member.Name ?? "feature"), FeatureNamespace);
            var geometry = FeatureAnalysis.GetGeometry(member);
            if (geometry != null && geometry.GeometryObject != null)
            {
                writer.WriteStartElement("ct", "geometryProperty", FeatureNamespace);
                new GMLWriter().Write(geometry.GeometryObject, writer);
                writer.WriteEndElement();
            }
            var written = new HashSet<string>();
            foreach (var element in FeatureAnalysis.GetAllElements(member).Where(e => !string.IsNullOrEmpty(e.Name) && written.Add(e.Name)))
                writer.WriteElementString("ct", XmlConvert.EncodeLocalName(element.Name), FeatureNamespace, element.Value ?? "");
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}
