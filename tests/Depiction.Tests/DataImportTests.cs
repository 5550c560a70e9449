/*
 * Tests the import routes that turn files into element data. CSV records are placed from latitude
 * and longitude or from a geocoded address. KML, KMZ and shapefiles are turned into GML by their
 * data providers. Each GML result is read back through Features and checked by field and
 * coordinate. Other tests cover GML 3.2 axis order and the field widths the element exporter
 * writes. Several tests point the shared path service at a TestFolder, which is why the class sits
 * in the "CommonData" collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.DataAdapter.Access.CsvParser;
using Depiction.DataProvider;
using Depiction.DomainModel.Data;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using NetTopologySuite.IO.Esri;
using OSGeo.OGR;
using Xunit;

namespace Depiction.Tests
{
    // Element classes do not load under Mono, so imports are followed to the GML features that
    // GMLFileToElementConverter turns into elements (and to the CSV records for CSV files).
    [Collection("CommonData")]
    public class DataImportTests
    {
        /// <summary>
        /// Reads a GML file back into features with the same parser the element converter uses. The
        /// tests pass the optional region through as null.
        /// </summary>
        private static List<OgrFeature> Features(string gmlFile, BoundingBox region = null)
        {
            return new OgrLayerParserUtility().GetFeaturesFromGmlFile(gmlFile, region, "test");
        }

        [Fact]
        public void CsvRowsArePlacedFromLatLongOrAddressAndABadRowIsNot()
        {
            using (var folder = new TestFolder())
            {
                string csv = Path.Combine(folder.Root, "sites.csv");
                // Three rows: Tower has numeric coordinates, the quoted "Depot, north" has a
                // non-numeric latitude and no address, and Yard has only an address.
                File.WriteAllText(csv, "Name,Latitude,Longitude,Address\nTower,47.5,-122.25,\n\"Depot, north\",north,-122,\nYard,,,1 Main St\n");
                string explanation;
                Assert.True(CsvParserStrategy.FileIsGeocodeable(csv, out explanation));

                var records = CsvParserStrategy.ReadRecords(csv);
                // The quoted comma stays inside the name and does not split the field.
                Assert.Equal(new[] { "Tower", "Depot, north", "Yard" }, records.Select(r => r.NameValuePairs["Name"]).ToArray());
                var geocoder = new FixedGeocoder("street", "1 Main St", new LatitudeLongitude(40, -100));
                Assert.Equal(new LatitudeLongitude(47.5, -122.25), CsvParserStrategy.FindPosition(records[0], geocoder));
                // The latitude does not parse and the address is empty, so the row gets no
                // position.
                Assert.Null(CsvParserStrategy.FindPosition(records[1], geocoder));
                // With no coordinates, the address is sent to the geocoder, which knows "1 Main
                // St".
                Assert.Equal(new LatitudeLongitude(40, -100), CsvParserStrategy.FindPosition(records[2], geocoder));

                File.WriteAllText(csv, "Name,Height\nTower,30\n");
                // Without a Latitude column the file is refused, and the explanation names the
                // missing column.
                Assert.False(CsvParserStrategy.FileIsGeocodeable(csv, out explanation));
                Assert.Contains("Latitude", explanation);
            }
        }

        /// <summary>
        /// Two placemarks: a point carrying an ExtendedData value, and a polygon that is a
        /// one-degree square.
        /// </summary>
        private const string Kml = @"<?xml version=""1.0""?>
<kml xmlns=""http://www.opengis.net/kml/2.2""><Document><name>Sites</name>
  <Placemark><name>Tower</name><ExtendedData><Data name=""height""><value>30</value></Data></ExtendedData>
    <Point><coordinates>-122.3,47.6,0</coordinates></Point></Placemark>
  <Placemark><name>Park</name><Polygon><outerBoundaryIs><LinearRing><coordinates>
    -122,47 -121,47 -121,48 -122,48 -122,47</coordinates></LinearRing></outerBoundaryIs></Polygon></Placemark>
</Document></kml>";

        [Theory]
        [InlineData(".kml")]
        [InlineData(".kmz")]
        public void KmlPlacemarksBecomeGmlFeatures(string extension)
        {
            using (var folder = new TestFolder())
            {
                CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                string file = Path.Combine(folder.Root, "sites" + extension);
                // A .kmz is written as a zip holding the same document as doc.kml, so both cases
                // must give the same features.
                if (extension == ".kml")
                    File.WriteAllText(file, Kml);
                else
                    using (var zip = new ZipArchive(File.Create(file), ZipArchiveMode.Create))
                    using (var writer = new StreamWriter(zip.CreateEntry("doc.kml").Open()))
                        writer.Write(Kml);

                Response response;
                // The provider returns the path of the GML file it produced, and reports success
                // through the response.
                string gml = new KmlFileDataProvider().RequestGMLFileData(file, out response);

                Assert.True(response.IsRequestSuccessful);
                var features = Features(gml);
                Assert.Equal(2, features.Count);
                Assert.Equal("Tower", features[0].Fields["name"]);
                // An ExtendedData entry becomes a field under its name, with its value kept as the
                // string "30".
                Assert.Equal("30", features[0].Fields["height"]);
                // KML lists longitude first, so x is -122.3 and y is 47.6.
                Assert.Equal(new Coordinate(-122.3, 47.6), ((Point)features[0].OgrGeometry).Coordinate);
                // The square spans one degree each way, so its area in degree units is 1.
                Assert.Equal(1.0, ((Polygon)features[1].OgrGeometry).Area, 6);
            }
        }

        [Fact]
        public void ShapefileRecordsBecomeGmlFeatures()
        {
            using (var folder = new TestFolder())
            {
                CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                string shp = Path.Combine(folder.Root, "Roads.shp");
                var road = new NetTopologySuite.Features.Feature(new LineString(new[] { new Coordinate(10, 50), new Coordinate(11, 51) }), new AttributesTable { { "NAME", "A1" } });
                // The shapefile is written with NetTopologySuite, so the provider reads a file it
                // did not write itself.
                Shapefile.WriteAllFeatures(new IFeature[] { road }, shp);

                Response response;
                string gml = new ShapeFileDataProvider().RequestGMLFileData(shp, out response);

                Assert.True(response.IsRequestSuccessful);
                var feature = Features(gml).Single();
                Assert.Equal("A1", feature.Fields["NAME"]);
                // The second vertex keeps its input order and axes: x 11, y 51.
                Assert.Equal(new Coordinate(11, 51), feature.OgrGeometry.Coordinates[1]);
            }
        }

        [Fact]
        public void AProviderAskedAgainWaitsForTheNewConversion()
        {
            using (var folder = new TestFolder())
            {
                CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                string kml = Path.Combine(folder.Root, "sites.kml"), shp = Path.Combine(folder.Root, "Roads.shp");
                File.WriteAllText(kml, Kml);
                var road = new NetTopologySuite.Features.Feature(new LineString(new[] { new Coordinate(10, 50), new Coordinate(11, 51) }), new AttributesTable { { "NAME", "A1" } });
                Shapefile.WriteAllFeatures(new IFeature[] { road }, shp);
                var kmlProvider = new KmlFileDataProvider();
                var shapeProvider = new ShapeFileDataProvider();

                // Each provider is asked twice, taking turns with the other. Every answer must
                // already be the complete GML for that request, with two KML features and one road
                // each time.
                for (int request = 0; request < 2; request++)
                {
                    Response response;
                    string gml = kmlProvider.RequestGMLFileData(kml, out response);
                    Assert.True(response.IsRequestSuccessful);
                    Assert.Equal(2, Features(gml).Count);
                    gml = shapeProvider.RequestGMLFileData(shp, out response);
                    Assert.True(response.IsRequestSuccessful);
                    Assert.Equal("A1", Features(gml).Single().Fields["NAME"]);
                }
            }
        }

        [Fact]
        public void Gml32SurfacesAndCurvesAreReadWithLatitudeFirst()
        {
            using (var folder = new TestFolder())
            {
                string file = Path.Combine(folder.Root, "zones.gml");
                // In GML 3.2 with these EPSG:4326 srsName forms, each posList pair is latitude
                // then longitude. One feature sits under featureMember and the other under
                // featureMembers.
                File.WriteAllText(file, @"<?xml version=""1.0""?>
<wfs:FeatureCollection xmlns:wfs=""http://www.opengis.net/wfs/2.0"" xmlns:gml=""http://www.opengis.net/gml/3.2"" xmlns:app=""http://example.org/app"">
  <gml:featureMember><app:zone gml:id=""z1""><app:name>Park</app:name><app:geom>
    <gml:MultiSurface srsName=""http://www.opengis.net/def/crs/EPSG/0/4326""><gml:surfaceMember><gml:Polygon><gml:exterior><gml:LinearRing>
      <gml:posList>47 -122 47 -121 48 -121 48 -122 47 -122</gml:posList></gml:LinearRing></gml:exterior></gml:Polygon></gml:surfaceMember></gml:MultiSurface>
  </app:geom></app:zone></gml:featureMember>
  <gml:featureMembers><app:road gml:id=""r1""><app:name>A1</app:name><app:geom>
    <gml:MultiCurve srsName=""urn:ogc:def:crs:EPSG::4326""><gml:curveMember><gml:LineString><gml:posList>50 10 51 11</gml:posList></gml:LineString></gml:curveMember></gml:MultiCurve>
  </app:geom></app:road></gml:featureMembers>
</wfs:FeatureCollection>");

                var features = Features(file);

                // Both member containers are read, in document order.
                Assert.Equal(new[] { "Park", "A1" }, features.Select(f => f.Fields["name"]));
                Assert.Equal(1.0, ((MultiPolygon)features[0].OgrGeometry).Area, 6);
                // The first posList pair "47 -122" must come back swapped as x -122, y 47.
                Assert.Equal(new Coordinate(-122, 47), features[0].OgrGeometry.Coordinates[0]);
                // The pair "51 11" likewise becomes x 11, y 51.
                Assert.Equal(new Coordinate(11, 51), ((MultiLineString)features[1].OgrGeometry).Coordinates[1]);
            }
        }

        [Fact]
        public void AnExportedElementKeyAndALongPropertyAreWrittenWhole()
        {
            using (var folder = new TestFolder())
            {
                // the layer ElementExporter makes (ElementKey 32 characters wide, properties 256), with one point feature
                string file = Path.Combine(folder.Root, "export.gml");
                // OGR drivers must be registered before GetDriverByName can find the GML driver.
                Ogr.RegisterAll();
                var dataSource = Ogr.GetDriverByName("GML").CreateDataSource(file, new string[0]);
                // Calls ElementExporter's private static helpers by reflection, so the layer under
                // test is built exactly the way the exporter builds it.
                Func<string, object[], object> exporter = (name, arguments) => typeof(Depiction.DataExport.ElementExporter)
                    .GetMethod(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, arguments);
                var layer = (Layer)exporter("CreateLayer", new object[] { wkbGeometryType.wkbPoint, dataSource, "pointLayer" });
                exporter("AddFieldDefToLayer", new object[] { layer, "Notes", 256 });
                var feature = new OSGeo.OGR.Feature(layer.GetLayerDefn());
                feature.SetGeometry(OSGeo.OGR.Geometry.CreateFromWkt("POINT (-122.3 47.6)"));
                // A Guid string is 36 characters against the 32-character ElementKey field, and
                // the notes are 300 against a 256-character field. Both must still read back
                // whole.
                string key = Guid.NewGuid().ToString(), notes = new string('n', 300);
                feature.SetField("ElementKey", key);
                feature.SetField("Notes", notes);
                layer.CreateFeature(feature);
                // Disposing the data source writes the GML file out before it is read back.
                dataSource.Dispose();

                var read = Features(file).Single();
                Assert.Equal(key, read.Fields["ElementKey"]);
                Assert.Equal(notes, read.Fields["Notes"]);
            }
        }

        /// <summary>
        /// Geocoder stub that answers one known address with a fixed position and any other address
        /// with an "unknown" result.
        /// </summary>
        private class FixedGeocoder : IGeocoder
        {
            private readonly string address;
            private readonly LatitudeLongitude position;

            public FixedGeocoder(string name, string address, LatitudeLongitude position)
            {
                GeocoderName = name;
                this.address = address;
                this.position = position;
            }

            public int Calls { get; private set; }
            public string GeocoderName { get; private set; }
            public void ReceiveParameters(Dictionary<string, string> parameters) { }
            public bool IsAddressGeocoder { get { return true; } }
            public bool IsLatLongGeocoder { get { return false; } }

            public GeocodeResults GeocodeAddress(string addressString)
            {
                Calls++;
                return addressString == address ? new GeocodeResults(position) : new GeocodeResults("unknown");
            }
        }
    }
}
