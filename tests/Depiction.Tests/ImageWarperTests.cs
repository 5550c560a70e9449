/*
 * Warps a 100×100 bitmap, placed at a UTM position, whose top-left quarter is red and whose other
 * quarters are blue. The test checks the lat/long corners the warp reports and that each colour
 * stays in the same quarter of the warped image.
 */
using System.Drawing;
using Depiction.API.Entity;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Service;
using Xunit;

namespace Depiction.Tests
{
    public class ImageWarperTests
    {
        [Fact]
        public void UtmImageIsReGriddedBetweenItsLatLongCorners()
        {
            using (var source = new Bitmap(100, 100))
            {
                for (int x = 0; x < 100; x++)
                    for (int y = 0; y < 100; y++)
                        source.SetPixel(x, y, x < 50 && y < 50 ? Color.Red : Color.Blue);
                LatitudeLongitude topLeft, bottomRight;
                // Zone 10, band T, easting 550000, northing 5270000.
                var utm = new UTMLocation { Easting = 550000, Northing = 5270000, UTMZoneNumber = 10, UTMZoneLetter = "T" };

                // The expected extent, about 1 km a side, equals 100 pixels times each of the two
                // 10 arguments.
                using (var warped = new ImageWarper().WarpImage(source, utm, 10, 10, out topLeft, out bottomRight, 0.125))
                {
                    // about 47.58N 122.33W; the 1 km square is about 0.013 degrees of longitude wide
                    Assert.Equal(47.58, topLeft.Latitude, 1);
                    Assert.Equal(-122.33, topLeft.Longitude, 1);
                    // The span in longitude exceeds the span in latitude because a degree of
                    // longitude is shorter at about 47.6° N: cos 47.6° ≈ 0.67, and 0.0090 / 0.0133
                    // ≈ 0.68.
                    Assert.InRange(bottomRight.Longitude - topLeft.Longitude, 0.0130, 0.0136);
                    Assert.InRange(topLeft.Latitude - bottomRight.Latitude, 0.0089, 0.0092);
                    // Each sample point sits well inside its quarter, away from the boundary at
                    // 50.
                    Assert.Equal(Color.Red.ToArgb(), warped.GetPixel(20, 20).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), warped.GetPixel(80, 80).ToArgb());
                    Assert.Equal(Color.Blue.ToArgb(), warped.GetPixel(20, 80).ToArgb());
                }
            }
        }
    }
}
