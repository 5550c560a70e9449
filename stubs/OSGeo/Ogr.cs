/*
 * Stand-in for the OGR part of the GDAL C# bindings (OSGeo.OGR), which are not served: only the
 * members the program calls. It has one driver, "GML": a data source collects layers of features
 * (a geometry and string fields) and writes them, when disposed, as a GML 2 feature collection in
 * the OGR namespace, the geometries through NetTopologySuite's GML 2 writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using NetTopologySuite.IO;
using NetTopologySuite.IO.GML2;

namespace OSGeo.OGR
{
    public enum wkbGeometryType
    {
        wkbUnknown = 0,
        wkbPoint = 1,
        wkbLineString = 2,
        wkbPolygon = 3,
        wkbMultiPoint = 4,
        wkbMultiLineString = 5,
        wkbMultiPolygon = 6,
        wkbGeometryCollection = 7
    }

    public enum FieldType
    {
        OFTInteger = 0,
        OFTReal = 2,
        OFTString = 4
    }

    public static class Ogr
    {
        private static readonly Dictionary<string, Driver> drivers = new Dictionary<string, Driver>(StringComparer.OrdinalIgnoreCase);

        public static void RegisterAll()
        {
            if (!drivers.ContainsKey("GML"))
                drivers.Add("GML", new Driver("GML"));
        }

        public static Driver GetDriverByName(string name)
        {
            Driver driver;
            // Only GML is known here, so any other driver name gives null, where OGR with all
            // drivers registered returns that driver.
            return drivers.TryGetValue(name, out driver) ? driver : null;
        }
    }

    public class Driver
    {
        internal Driver(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public DataSource CreateDataSource(string utf8_path, string[] options)
        {
            // The options are ignored and nothing is written until Dispose. OGR's GML driver reads
            // options such as FORMAT and, by default, also writes an .xsd schema beside the GML
            // file.
            return new DataSource(utf8_path);
        }
    }

    public class DataSource : IDisposable
    {
        public const string OgrNamespace = "http://ogr.maptools.org/";
        public const string GmlNamespace = "http://www.opengis.net/gml";

        private readonly string path;
        private readonly List<Layer> layers = new List<Layer>();
        private bool written;

        internal DataSource(string path)
        {
            this.path = path;
        }

        public Layer CreateLayer(string name, OSR.SpatialReference srs, wkbGeometryType geom_type, string[] options)
        {
            // The spatial reference and the options are dropped, so no srsName reaches the written
            // geometries. OGR's GML driver writes one when the layer has a spatial reference.
            var layer = new Layer(name, geom_type);
            layers.Add(layer);
            return layer;
        }

        public void Dispose()
        {
            if (written) return;
            written = true;
            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
            using (var writer = XmlWriter.Create(path, settings))
            {
                writer.WriteStartElement("ogr", "FeatureCollection", OgrNamespace);
                writer.WriteAttributeString("xmlns", "gml", null, GmlNamespace);
                var gmlWriter = new GMLWriter();
                foreach (var layer in layers)
                {
                    int fid = 0;
                    foreach (var feature in layer.Features)
                    {
                        writer.WriteStartElement("featureMember", GmlNamespace);
                        writer.WriteStartElement("ogr", XmlConvert.EncodeLocalName(layer.Name), OgrNamespace);
                        writer.WriteAttributeString("fid", layer.Name + "." + fid++);
                        if (feature.Geometry != null)
                        {
                            writer.WriteStartElement("ogr", "geometryProperty", OgrNamespace);
                            gmlWriter.Write(feature.Geometry.Inner, writer);
                            writer.WriteEndElement();
                        }
                        foreach (var field in feature.Values)
                            writer.WriteElementString("ogr", XmlConvert.EncodeLocalName(field.Key), OgrNamespace, field.Value);
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
        }
    }

    public class Layer
    {
        private readonly FeatureDefn definition = new FeatureDefn();

        internal Layer(string name, wkbGeometryType geometryType)
        {
            Name = name;
            GeometryType = geometryType;
            Features = new List<Feature>();
        }

        internal string Name { get; private set; }
        internal wkbGeometryType GeometryType { get; private set; }
        internal List<Feature> Features { get; private set; }

        public FeatureDefn GetLayerDefn()
        {
            return definition;
        }

        /// <summary>Adds the field to the layer; a field of that name already there stays as it is.</summary>
        public int CreateField(FieldDefn field_def, int approx_ok)
        {
            if (definition.GetFieldIndex(field_def.GetName()) < 0)
                definition.Fields.Add(field_def);
            return 0;
        }

        public int CreateFeature(Feature feature)
        {
            Features.Add(feature);
            return 0;
        }
    }

    public class FeatureDefn
    {
        internal readonly List<FieldDefn> Fields = new List<FieldDefn>();

        public int GetFieldIndex(string field_name)
        {
            return Fields.FindIndex(f => f.GetName() == field_name);
        }
    }

    public class FieldDefn
    {
        private readonly string name;

        public FieldDefn(string name, FieldType field_type)
        {
            this.name = name;
            Type = field_type;
        }

        public FieldType Type { get; private set; }

        public string GetName()
        {
            return name;
        }

        /// <summary>The GML driver keeps no field widths: each value is written whole.</summary>
        public void SetWidth(int width)
        {
        }
    }

    public class Feature
    {
        private readonly FeatureDefn definition;
        internal readonly List<KeyValuePair<string, string>> Values = new List<KeyValuePair<string, string>>();

        public Feature(FeatureDefn feature_defn)
        {
            definition = feature_defn;
        }

        internal Geometry Geometry { get; private set; }

        public int SetGeometry(Geometry geom)
        {
            Geometry = geom;
            return 0;
        }

        /// <summary>Sets a field of the layer's definition; a name the layer lacks is an error, as in OGR.</summary>
        public void SetField(string name, string value)
        {
            int index = definition.GetFieldIndex(name);
            if (index < 0)
                throw new ApplicationException(string.Format("Invalid field name: '{0}'", name));
            Values.RemoveAll(v => v.Key == name);
            Values.Add(new KeyValuePair<string, string>(name, value ?? ""));
        }
    }

    /// <summary>An OGR geometry; it holds a NetTopologySuite geometry.</summary>
    public class Geometry
    {
        internal Geometry(NetTopologySuite.Geometries.Geometry inner)
        {
            Inner = inner;
        }

        internal NetTopologySuite.Geometries.Geometry Inner { get; private set; }

        public static Geometry CreateFromWkt(string wkt)
        {
            return new Geometry(new WKTReader().Read(wkt));
        }

        public int ExportToWkt(out string argout)
        {
            argout = Inner.AsText();
            return 0;
        }
    }
}
