/*
 * Checks three parts of the map view. The Mercator converter maps latitude and longitude onto a
 * world-sized canvas, shifted by its constructor's offsets. A multi-line geometry is turned into
 * drawable point lists and back. A viewport extent makes the round trip through XML.
 */
using System.IO;
using System.Linq;
using System.Xml;
using Depiction.API.ValueObject;
using Depiction.Core.NonWPFConverters;
using Depiction.Core.Service;
using Depiction.DomainModel.ValueObject;
using Depiction.ViewModel.ViewModelHelperClasses;
using NetTopologySuite.Geometries;
using Xunit;

namespace Depiction.Tests
{
    public class ViewTests
    {
        [Fact]
        public void TheWorldCanvasProjectionPutsPlacesOnTheCanvasAndReadsThemBack()
        {
            var converter = new MercatorCoordinateConverter(0, 0);
            var size = MercatorCoordinateConverter.WorldSize;

            // Latitude 0, longitude 0 lands in the middle of the square canvas.
            var centre = converter.WorldToGeoCanvas(new LatitudeLongitude(0, 0));
            Assert.Equal(size / 2, centre.X, 6);
            Assert.Equal(size / 2, centre.Y, 6);
            // At 85.05112878 degrees the square Mercator world ends, so this corner maps to (0,
            // 0). Y is compared to only one place because that latitude is rounded.
            var topLeft = converter.WorldToGeoCanvas(new LatitudeLongitude(85.05112878, -180));
            Assert.Equal(0, topLeft.X, 6);
            Assert.Equal(0, topLeft.Y, 1);

            var seattle = new LatitudeLongitude(47.6, -122.3);
            var north = converter.WorldToGeoCanvas(new LatitudeLongitude(60, -122.3));
            // Canvas Y grows southward, so a place further north has a smaller Y.
            Assert.True(north.Y < converter.WorldToGeoCanvas(seattle).Y);
            var back = converter.GeoCanvasToWorld(converter.WorldToGeoCanvas(seattle));
            Assert.Equal(47.6, back.Latitude, 9);
            Assert.Equal(-122.3, back.Longitude, 9);

            // The offsets are subtracted from the canvas position and added back when reading it.
            var shifted = new MercatorCoordinateConverter(100, 50);
            var p = shifted.WorldToGeoCanvas(seattle);
            Assert.Equal(converter.WorldToGeoCanvas(seattle).X - 100, p.X, 6);
            Assert.Equal(converter.WorldToGeoCanvas(seattle).Y - 50, p.Y, 6);
            Assert.Equal(-122.3, shifted.GeoCanvasToWorld(p).Longitude, 9);
        }

        [Fact]
        public void AMultiLineStringZoneBecomesOneOpenLinePerLineAndComesBack()
        {
            var factory = new GeometryFactory();
            var lines = factory.CreateMultiLineString(new[]
            {
                factory.CreateLineString(new[] { new Coordinate(-122, 47), new Coordinate(-121, 48) }),
                factory.CreateLineString(new[] { new Coordinate(-120, 46), new Coordinate(-119, 45), new Coordinate(-118, 44) })
            });
            var converter = new MercatorCoordinateConverter(0, 0);

            var outlines = DepictionGeometryToEnhancedPointListWithChildrenConverter.IGeometryToEnhancedPointListWithChildren(new DepictionGeometry(lines), converter);

            Assert.Equal(2, outlines.Count);
            // Each line keeps its own points, 2 and 3, as an open Line rather than a closed
            // outline.
            Assert.Equal(new[] { 2, 3 }, outlines.Select(o => o.Outline.Count));
            Assert.All(outlines, o => Assert.False(o.IsClosed));
            Assert.All(outlines, o => Assert.Equal(PointListType.Line, o.TypeOfPointList));
            // Coordinate X is longitude and Y is latitude, so the second line's middle point
            // (-119, 45) is LatitudeLongitude(45, -119).
            Assert.Equal(converter.WorldToGeoCanvas(new LatitudeLongitude(45, -119)), outlines[1].Outline[1]);

            var back = DepictionGeometryToEnhancedPointListWithChildrenConverter.EnhancedPointListWithChildrenListToIGeometry(outlines, "MultiLineString", converter);
            Assert.Equal("MultiLineString", back.GeometryType);
            // The geometry type name given here rebuilds the MultiLineString, equal to the input
            // within 1e-9.
            Assert.True(back.Geometry.EqualsExact(lines, 1e-9));
        }

        [Fact]
        public void TheViewedExtentIsSavedWithTheViewAndReadBack()
        {
            var extent = new ViewportExtent(new BoundingBox(new LatitudeLongitude(48, -123), new LatitudeLongitude(47, -121)), 800, 600);
            var text = new StringWriter();
            using (var writer = XmlWriter.Create(text))
            {
                writer.WriteStartElement("visualData");
                // The extent is written inside a wrapper element, so the reader must step into
                // visualData before deserializing.
                SerializationService.Serialize("ViewportExtent", extent, writer);
                writer.WriteEndElement();
            }

            ViewportExtent read;
            using (var reader = XmlReader.Create(new StringReader(text.ToString())))
            {
                reader.ReadStartElement("visualData");
                read = SerializationService.Deserialize<ViewportExtent>("ViewportExtent", reader);
            }

            Assert.Equal(48, read.NorthWest.Latitude);
            Assert.Equal(-123, read.NorthWest.Longitude);
            Assert.Equal(47, read.SouthEast.Latitude);
            Assert.Equal(-121, read.SouthEast.Longitude);
            // Center and Width are derived from the corners: (-123 + -121) / 2 = -122 and -121 -
            // -123 = 2 degrees.
            Assert.Equal(-122, read.Center.Longitude);
            Assert.Equal(2, read.Width);
            Assert.Equal(800, read.WidthInPixels);
            Assert.Equal(600, read.HeightInPixels);
        }
    }
}
