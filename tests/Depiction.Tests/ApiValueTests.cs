/*
 * Checks the API value types and helpers: yes/no parsing, latitude/longitude text conversion
 * across cultures, moving and measuring positions on the globe, bounding box scale and XML round
 * trip, turning contours into rings, the point lists for shape outlines, and the data type
 * validation rule. Only the culture test changes thread state, and it restores the original
 * culture in a finally block. xUnit's Assert.Throws<Exception> passes only when exactly Exception
 * is thrown; a subclass such as FormatException would fail it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using Depiction.API.Enums;
using Depiction.API.Rule;
using Depiction.API.Service;
using Depiction.API.TypeConverter;
using Depiction.API.ValueObject;
using Xunit;

namespace Depiction.Tests
{
    public class ApiValueTests
    {
        [Fact]
        public void YesNoWordsParseAndOthersAreRejected()
        {
            // Surrounding spaces are trimmed, "n" is accepted as no, and "True" is accepted
            // alongside the yes/no words.
            Assert.Equal(true, EnhancedBooleanConverter.Parse(" Yes "));
            Assert.Equal(false, EnhancedBooleanConverter.Parse("n"));
            Assert.Equal(true, EnhancedBooleanConverter.Parse("True"));
            Assert.Throws<Exception>(() => EnhancedBooleanConverter.Parse("maybe"));
        }

        [Fact]
        public void LatitudeLongitudeTextRoundTripsAndMalformedTextThrows()
        {
            var converter = TypeDescriptor.GetConverter(typeof(LatitudeLongitude));
            var position = (LatitudeLongitude)converter.ConvertFromInvariantString("47.6,-122.3");
            Assert.Equal(new LatitudeLongitude(47.6, -122.3), position);
            Assert.Equal("47.6,-122.3", converter.ConvertToInvariantString(position));
            // Only a comma separates the two numbers, and both parts must be numeric.
            Assert.Throws<Exception>(() => converter.ConvertFromInvariantString("47.6;-122.3"));
            Assert.Throws<Exception>(() => converter.ConvertFromInvariantString("north,west"));

            // a story's text is read in the culture handed in, not the system's (comma decimals here)
            var systemCulture = Thread.CurrentThread.CurrentCulture;
            // In de-DE the comma is the decimal mark, so the invariant-string parse must not use
            // the thread culture or "47.6,-122.3" would be misread.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(position, converter.ConvertFromInvariantString("47.6,-122.3"));
                Assert.Equal(position, converter.ConvertFromString(converter.ConvertToString(position)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = systemCulture;
            }
        }

        [Fact]
        public void PositionsMoveAndMeasureOnTheGlobe()
        {
            var start = new LatitudeLongitude(0, 0);
            // The moved position must be exactly 1 MetricLarge unit from the origin and still on
            // longitude 0, to 9 places.
            var north = start.TranslateTo(0, 1, MeasurementSystemAndScale.MetricLarge);
            Assert.Equal(1, start.DistanceTo(north, MeasurementSystemAndScale.MetricLarge), 6);
            Assert.Equal(0, north.Longitude, 9);
            // Offsets of 1000 and -1000 metres give a positive longitude and a negative latitude,
            // and a straight-line distance of about 1414 metres (√2 × 1000), checked to whole
            // metres.
            var moved = start.TranslatePosition(1000, -1000, MeasurementSystemAndScale.Metric);
            Assert.True(moved.Longitude > 0 && moved.Latitude < 0);
            Assert.Equal(Math.Sqrt(2) * 1000, start.DistanceTo(moved, MeasurementSystemAndScale.Metric), 0);
        }

        [Fact]
        public void BoundingBoxMathsAndXmlRoundTrip()
        {
            var box = new BoundingBox(new LatitudeLongitude(10, 20), new LatitudeLongitude(6, 26));
            box.MetersPerPixel = 500;
            // Reading the scale back is only approximate, so a tolerance of ±5 around 500 is
            // allowed.
            Assert.InRange(box.MetersPerPixel, 495, 505);
            Assert.True(box.SetBoundingBoxExtents(10, 6, 26, 20, new System.Windows.Size(800, 600)));

            var serializer = new XmlSerializer(typeof(BoundingBox));
            var text = new StringWriter();
            serializer.Serialize(text, box);
            var read = (BoundingBox)serializer.Deserialize(new StringReader(text.ToString()));
            // The comparison uses BoundingBox's own equality, so the serialized form must carry
            // everything that equality compares.
            Assert.Equal(box, read);
        }

        [Fact]
        public void ContoursBecomeTheRingAroundTheSeedWithItsHoles()
        {
            // One square lies far from the origin, one surrounds it, and one small square sits
            // inside that second one.
            var contours = new ArrayList
            {
                Square(20, 20, 30, 30),
                Square(-10, -10, 10, 10),
                Square(4, 4, 6, 6),
            };
            var rings = GeoProcessor.ConvertToPolygon(contours, 0, 0, 0);
            Assert.Equal(2, rings.Length);
            Assert.Contains(rings[0], p => p.Latitude == -10 && p.Longitude == -10);
            // Square(4, 4, 6, 6) includes PointF(6, 4), found here as latitude 4 and longitude 6,
            // so x maps to longitude and y to latitude.
            Assert.Contains(rings[1], p => p.Latitude == 4 && p.Longitude == 6);
            Assert.All(rings, r => Assert.True(GeoProcessor.IsCoordinateListClosed(r)));
            Assert.DoesNotContain(rings.SelectMany(r => r), p => p.Latitude == 30);

            // With the seed far outside every contour, the result still has two rings.
            var unseeded = GeoProcessor.ConvertToPolygon(new ArrayList { Square(-10, -10, 10, 10), Square(4, 4, 6, 6) }, -1000, -1000, 0);
            Assert.Equal(2, unseeded.Length);
        }

        [Fact]
        public void ShapePointListsFollowTheirOutlines()
        {
            var circle = VisualizationService.CreateCircle(10);
            // The circle has 20 points, all at radius 10, and the first sits straight below the
            // centre at y = -10.
            Assert.Equal(20, circle.Count);
            Assert.All(circle, p => Assert.Equal(10, Math.Sqrt(p.X * p.X + p.Y * p.Y), 6));
            Assert.Equal(-10, circle[0].Y, 6);

            var arc = VisualizationService.CreateArc(5, 0, 90);
            Assert.Equal(new System.Windows.Point(0, 0), arc.First());
            Assert.Equal(new System.Windows.Point(0, 0), arc.Last());
            // 22 points minus the origin at each end leaves 20 on the curve; a 45-to-45 sliver
            // leaves just one.
            Assert.Equal(22, arc.Count);

            var sliver = VisualizationService.CreateArc(5, 45, 45);
            Assert.Equal(3, sliver.Count);

            var quarter = VisualizationService.CreateEllipse(20, 10, 0, 0, 90);
            Assert.Equal(new System.Windows.Point(0, 0), quarter.First());
            Assert.Equal(5, quarter[quarter.Count - 2].Y, 6);
            Assert.Equal(new System.Windows.Point(0, 0), quarter.Last());
            // The last curve point of the quarter lies at half the second size (y = 5), and the
            // full ellipse ends at half the first size, (10, 0).
            Assert.Equal(new System.Windows.Point(10, 0), VisualizationService.CreateEllipse(20, 10, 0).Last());
        }

        [Fact]
        public void DataTypeRuleAcceptsConvertibleValuesOnly()
        {
            var numberRule = new DataTypeValidationRule(typeof(double), "must be a number");
            Assert.True(numberRule.Validate("12.5").IsValid);
            var failed = numberRule.Validate("twelve");
            Assert.False(failed.IsValid);
            Assert.Equal("must be a number", failed.Message);
            var distanceRule = new DataTypeValidationRule(typeof(Distance), "must be a distance");
            Assert.True(distanceRule.Validate("3 ft").IsValid);
            // A number with an unknown unit fails, and so does text with no number at all.
            Assert.False(distanceRule.Validate("3 parsecs").IsValid);
            Assert.False(distanceRule.Validate("far").IsValid);
        }

        private static ArrayList Square(float left, float bottom, float right, float top)
        {
            // Corners follow the outline as left-bottom, left-top, right-top, right-bottom, with x
            // first in each PointF.
            return new ArrayList { new PointF(left, bottom), new PointF(left, top), new PointF(right, top), new PointF(right, bottom) };
        }
    }
}
