/*
 * A WGS84 position in decimal degrees. Distances and moves are worked on a sphere of the earth's
 * mean radius; bearings are compass degrees (0 north, 90 east), and lengths are in the units of
 * the given MeasurementSystemAndScale, as Distance reads them.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Depiction.API.Enums;

namespace Depiction.API.ValueObject
{
    [Serializable]
    [TypeConverter("Depiction.API.TypeConverter.LatitudeLongitudeTypeConverter")]
    public class LatitudeLongitude
    {
        private const double EarthRadiusInMeters = 6371008.8;

        public LatitudeLongitude() {}

        public LatitudeLongitude(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>From decimal-degree text in the invariant culture; text that is no number gives an invalid position.</summary>
        public LatitudeLongitude(string latitude, string longitude)
            : this(ParseDegrees(latitude), ParseDegrees(longitude))
        {
        }

        private static double ParseDegrees(string degrees)
        {
            double value;
            return double.TryParse(degrees, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : double.NaN;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public bool IsValid()
        {
            return Math.Abs(Latitude) <= 90 && Math.Abs(Longitude) <= 180;
        }

        /// <summary>The great-circle distance to other, in the units of scale.</summary>
        public double DistanceTo(LatitudeLongitude other, MeasurementSystemAndScale scale)
        {
            double lat1 = ToRadians(Latitude), lat2 = ToRadians(other.Latitude);
            double dLat = lat2 - lat1, dLon = ToRadians(other.Longitude - Longitude);
            double h = Math.Pow(Math.Sin(dLat / 2), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin(dLon / 2), 2);
            double meters = 2 * EarthRadiusInMeters * Math.Asin(Math.Min(1, Math.Sqrt(h)));
            return new Distance(MeasurementSystemAndScale.Metric, meters).GetValue(scale);
        }

        /// <summary>The position reached by going distance (in the units of scale) along a compass bearing.</summary>
        public LatitudeLongitude TranslateTo(double bearingDegrees, double distance, MeasurementSystemAndScale scale)
        {
            double angle = new Distance(scale, distance).GetValue(MeasurementSystemAndScale.Metric) / EarthRadiusInMeters;
            double bearing = ToRadians(bearingDegrees), lat1 = ToRadians(Latitude);
            double lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(angle) + Math.Cos(lat1) * Math.Sin(angle) * Math.Cos(bearing));
            double lon2 = ToRadians(Longitude) + Math.Atan2(Math.Sin(bearing) * Math.Sin(angle) * Math.Cos(lat1),
                                                            Math.Cos(angle) - Math.Sin(lat1) * Math.Sin(lat2));
            return new LatitudeLongitude(lat2 * 180 / Math.PI, (lon2 * 180 / Math.PI + 540) % 360 - 180);
        }

        /// <summary>The position east (x) and north (y) of this one, both in the units of scale.</summary>
        public LatitudeLongitude TranslatePosition(double x, double y, MeasurementSystemAndScale scale)
        {
            return TranslateTo(0, y, scale).TranslateTo(90, x, scale);
        }

        public static LatitudeLongitude operator +(LatitudeLongitude position, LatitudeLongitude delta)
        {
            return new LatitudeLongitude(position.Latitude + delta.Latitude, position.Longitude + delta.Longitude);
        }

        public override bool Equals(object obj)
        {
            var other = obj as LatitudeLongitude;
            return other != null && other.Latitude.Equals(Latitude) && other.Longitude.Equals(Longitude);
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() * 397 ^ Longitude.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0},{1}", Latitude, Longitude);
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
