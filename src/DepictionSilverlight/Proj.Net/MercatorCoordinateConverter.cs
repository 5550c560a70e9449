/*
 * Converts between latitude/longitude and world-canvas units on a spherical Mercator map: the
 * viewport extent's box fills its pixel size (x linear in longitude, y linear in the Mercator
 * ordinate ln(tan(45° + lat/2))), and the offset is subtracted, so the point at the offset lands
 * on canvas 0,0. Points outside the box convert too, by extending the same projection.
 */
using System;
using System.Windows;

namespace DepictionSilverlight.Proj.Net
{
    public class MercatorCoordinateConverter
    {
        private readonly ViewportExtent extent;
        private readonly double offsetX;
        private readonly double offsetY;
        private readonly double topY;
        private readonly double bottomY;

        public MercatorCoordinateConverter(ViewportExtent extent, double offsetX, double offsetY)
        {
            this.extent = extent;
            this.offsetX = offsetX;
            this.offsetY = offsetY;
            topY = MercatorY(extent.Extent.Top);
            bottomY = MercatorY(extent.Extent.Bottom);
        }

        public Point WorldToGeoCanvas(LatitudeLongitude latitudeLongitude)
        {
            var box = extent.Extent;
            double x = (latitudeLongitude.Longitude - box.Left) / (box.Right - box.Left) * extent.Width;
            double y = (topY - MercatorY(latitudeLongitude.Latitude)) / (topY - bottomY) * extent.Height;
            return new Point(x - offsetX, y - offsetY);
        }

        public LatitudeLongitude GeoCanvasToWorld(Point point)
        {
            var box = extent.Extent;
            double longitude = box.Left + (point.X + offsetX) / extent.Width * (box.Right - box.Left);
            double mercatorY = topY - (point.Y + offsetY) / extent.Height * (topY - bottomY);
            double latitude = Math.Atan(Math.Sinh(mercatorY)) * 180 / Math.PI;
            return new LatitudeLongitude(latitude, longitude);
        }

        private static double MercatorY(double latitude)
        {
            return Math.Log(Math.Tan(Math.PI / 4 + latitude * Math.PI / 360));
        }
    }
}
