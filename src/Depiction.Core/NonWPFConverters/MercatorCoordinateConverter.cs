/*
 * The world canvas's projection: spherical Mercator over a square canvas of WorldSize pixels at
 * scale 1, longitude -180 at x 0 and latitude 85.05 (the map's top) at y 0, less the offsets of
 * the canvas's origin.
 */
using System;
using System.Windows;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.Core.NonWPFConverters
{
    public class MercatorCoordinateConverter : IGeoConverter
    {
        public const double WorldSize = 300000;

        public MercatorCoordinateConverter(double offsetX, double offsetY)
        {
            Offsetx = offsetX;
            Offsety = offsetY;
        }

        public double Offsetx { get; private set; }
        public double Offsety { get; private set; }

        public Point WorldToGeoCanvas(LatitudeLongitude latLon)
        {
            double x = (latLon.Longitude + 180) / 360 * WorldSize;
            double lat = latLon.Latitude * Math.PI / 180;
            double y = (1 - Math.Log(Math.Tan(lat) + 1 / Math.Cos(lat)) / Math.PI) / 2 * WorldSize;
            return new Point(x - Offsetx, y - Offsety);
        }

        public LatitudeLongitude GeoCanvasToWorld(Point p)
        {
            double longitude = (p.X + Offsetx) / WorldSize * 360 - 180;
            double n = Math.PI * (1 - 2 * (p.Y + Offsety) / WorldSize);
            double latitude = Math.Atan(Math.Sinh(n)) * 180 / Math.PI;
            return new LatitudeLongitude(latitude, longitude);
        }
    }
}
