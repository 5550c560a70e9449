/*
 * Re-grids a north-up image into the map's Mercator: the output covers the image's corners in
 * longitude/latitude, its columns evenly spaced in longitude and its rows in Mercator northing, and
 * each output pixel takes the source pixel under it (clear outside the source). The source is a
 * UTM image (its top-left corner and metres per pixel; zone letters N-X are north) or a
 * longitude/latitude image whose metres per pixel hold at its top-left corner. Every pixel is
 * transformed exactly, so the error threshold is not needed.
 */
using System;
using System.Drawing;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace Depiction.DomainModel.Service
{
    public class ImageWarper : IImageWarper
    {
        /// <summary>
        /// Metres in one degree of arc on a sphere of the WGS84 equatorial radius, about 111319.49.
        /// </summary>
        private const double MetresPerDegree = 6378137 * Math.PI / 180;

        public Bitmap WarpImage(Image bitmap, UTMLocation utmLocation, double metersPerPixelX, double metersPerPixelY,
                                out LatitudeLongitude warpedTopLeft, out LatitudeLongitude warpedBottomRight, double dfErrorThreshold)
        {
            // A zone letter at or after 'N' picks the northern hemisphere, so 'M' is south and 'T'
            // is north. A missing letter counts as north.
            bool north = string.IsNullOrEmpty(utmLocation.UTMZoneLetter) || char.ToUpperInvariant(utmLocation.UTMZoneLetter[0]) >= 'N';
            var factory = new CoordinateTransformationFactory();
            var utm = ProjectedCoordinateSystem.WGS84_UTM(utmLocation.UTMZoneNumber, north);
            // Both directions are needed: toGeo places the source outline in longitude/latitude,
            // and toUtm maps each output pixel back onto the source.
            MathTransform toGeo = factory.CreateFromCoordinateSystems(utm, GeographicCoordinateSystem.WGS84).MathTransform;
            MathTransform toUtm = factory.CreateFromCoordinateSystems(GeographicCoordinateSystem.WGS84, utm).MathTransform;
            // Easting grows with column and northing shrinks with row because rows run downward.
            // The inverse divides back into fractional pixel positions.
            return Warp(bitmap,
                        (col, row) => toGeo.Transform(new[] { utmLocation.Easting + col * metersPerPixelX, utmLocation.Northing - row * metersPerPixelY }),
                        (lon, lat) =>
                        {
                            double[] en = toUtm.Transform(new[] { lon, lat });
                            return new[] { (en[0] - utmLocation.Easting) / metersPerPixelX, (utmLocation.Northing - en[1]) / metersPerPixelY };
                        },
                        out warpedTopLeft, out warpedBottomRight);
        }

        public Bitmap WarpImageGeoToMercator(Image bitmap, LatitudeLongitude topLeft, double metersPerPixelX, double metersPerPixelY,
                                             out LatitudeLongitude warpedTopLeft, out LatitudeLongitude warpedBottomRight, double dfErrorThreshold)
        {
            // A degree of longitude shrinks with cos(latitude), taken at the top-left latitude
            // only. At 60°, 10 m per pixel gives 10 / (111319.49 × 0.5) ≈ 0.00018° per pixel.
            double degreesX = metersPerPixelX / (MetresPerDegree * Math.Cos(topLeft.Latitude * Math.PI / 180));
            double degreesY = metersPerPixelY / MetresPerDegree;
            return Warp(bitmap,
                        (col, row) => new[] { topLeft.Longitude + col * degreesX, topLeft.Latitude - row * degreesY },
                        (lon, lat) => new[] { (lon - topLeft.Longitude) / degreesX, (topLeft.Latitude - lat) / degreesY },
                        out warpedTopLeft, out warpedBottomRight);
        }

        private static Bitmap Warp(Image image, Func<double, double, double[]> sourceToGeo, Func<double, double, double[]> geoToSource,
                                   out LatitudeLongitude warpedTopLeft, out LatitudeLongitude warpedBottomRight)
        {
            int width = image.Width, height = image.Height;
            double west = double.MaxValue, east = double.MinValue, south = double.MaxValue, northEdge = double.MinValue;
            // The four corners and four edge midpoints are mapped, and the output bounds are their
            // extremes in longitude and latitude.
            foreach (var corner in new[] { new[] { 0.0, 0 }, new[] { width / 2.0, 0 }, new[] { (double)width, 0 }, new[] { 0, height / 2.0 },
                                           new[] { (double)width, height / 2.0 }, new[] { 0.0, height }, new[] { width / 2.0, height }, new[] { (double)width, height } })
            {
                double[] lonLat = sourceToGeo(corner[0], corner[1]);
                west = Math.Min(west, lonLat[0]);
                east = Math.Max(east, lonLat[0]);
                south = Math.Min(south, lonLat[1]);
                northEdge = Math.Max(northEdge, lonLat[1]);
            }
            // LatitudeLongitude takes latitude first, so the top-left is (north, west).
            warpedTopLeft = new LatitudeLongitude(northEdge, west);
            warpedBottomRight = new LatitudeLongitude(south, east);
            // The top and bottom are kept in Mercator units so that output rows can be spaced
            // evenly in northing.
            double top = MercatorY(northEdge), bottom = MercatorY(south);
            // The copy gives GetPixel access to any Image and is disposed afterwards. The returned
            // bitmap belongs to the caller.
            using (var source = new Bitmap(image))
            {
                // The output has the same pixel size as the source.
                var result = new Bitmap(width, height);
                for (int y = 0; y < height; y++)
                {
                    // Each output pixel is sampled at its centre. With a height of 100, row 0 sits
                    // 0.5% of the way down from the top edge.
                    double lat = Latitude(top - (y + 0.5) / height * (top - bottom));
                    for (int x = 0; x < width; x++)
                    {
                        double[] pixel = geoToSource(west + (x + 0.5) / width * (east - west), lat);
                        // Floor sends a position like -0.3 to -1, which is outside the source; a
                        // plain cast would truncate it to 0 and wrongly sample column 0.
                        int col = (int)Math.Floor(pixel[0]), row = (int)Math.Floor(pixel[1]);
                        // A position outside the source becomes transparent.
                        result.SetPixel(x, y, col >= 0 && row >= 0 && col < width && row < height ? source.GetPixel(col, row) : Color.Transparent);
                    }
                }
                return result;
            }
        }

        private static double MercatorY(double latitude)
        {
            // This is the Mercator northing ln(tan(π/4 + φ/2)), where latitude·π/360 is φ/2 in
            // radians. Latitude 0 gives 0.
            return Math.Log(Math.Tan(Math.PI / 4 + latitude * Math.PI / 360));
        }

        private static double Latitude(double mercatorY)
        {
            // This inverts MercatorY, so Latitude(MercatorY(45)) returns 45.
            return (2 * Math.Atan(Math.Exp(mercatorY)) - Math.PI / 2) * 180 / Math.PI;
        }
    }
}
