/*
 * A position in degrees. The published XML writes each position as "longitude,latitude" in the
 * invariant culture, and the string constructor reads that form; ToString shows the position in
 * the coordinate format and separator that the published depiction names.
 */
using System;
using System.Globalization;
using DepictionSilverlight.Data;

namespace DepictionSilverlight
{
    public class LatitudeLongitude
    {
        public LatitudeLongitude() { }

        public LatitudeLongitude(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>
        /// Reads "longitude,latitude", as the publisher writes it (ZOI pairs arrive here with their
        /// space already turned into a comma).
        /// </summary>
        public LatitudeLongitude(string longitudeCommaLatitude)
        {
            // Text such as "-122.5,47.25" gives Longitude -122.5 and Latitude 47.25; the invariant
            // culture keeps '.' as the decimal mark in any locale, text past the second comma is
            // ignored, and fewer than two parts or non-numeric text throws.
            var parts = longitudeCommaLatitude.Split(',');
            Longitude = double.Parse(parts[0], CultureInfo.InvariantCulture);
            Latitude = double.Parse(parts[1], CultureInfo.InvariantCulture);
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }

        public override string ToString()
        {
            string separator;
            // Any separator other than Space or Comma, CommaAndSpace included, falls to ", ".
            switch (DepictionData.LatitudeLongitudeSeparator)
            {
                case LatitudeLongitudeSeparator.Space: separator = " "; break;
                case LatitudeLongitudeSeparator.Comma: separator = ","; break;
                default: separator = ", "; break;
            }
            // Latitude is shown first here, the reverse of the order the string constructor reads.
            return Format(Latitude, "N", "S") + separator + Format(Longitude, "E", "W");
        }

        private static string Format(double degrees, string positive, string negative)
        {
            var format = DepictionData.LatitudeLongitudeFormat;
            // Signed formats keep a leading minus and drop the hemisphere letter; the others show
            // the absolute value with a letter, zero counting as N or E.
            bool signed = format == LatitudeLongitudeFormat.SignedDecimal || format == LatitudeLongitudeFormat.SignedDegreesFractionalMinutes;
            string hemisphere = signed ? "" : (degrees < 0 ? negative : positive);
            double value = signed ? degrees : Math.Abs(degrees);
            double abs = Math.Abs(degrees);
            string sign = signed && degrees < 0 ? "-" : "";
            // For 12.5625 this gives 12 whole degrees, 33.75 minutes, 33 whole minutes and 45
            // seconds.
            int wholeDegrees = (int)Math.Floor(abs);
            double minutes = (abs - wholeDegrees) * 60;
            int wholeMinutes = (int)Math.Floor(minutes);
            double seconds = (minutes - wholeMinutes) * 60;
            var c = CultureInfo.InvariantCulture;
            switch (format)
            {
                case LatitudeLongitudeFormat.ColonFractionalSeconds:
                    // The letter follows with no space, e.g. "12:33:45.00N".
                    return string.Format(c, "{0}:{1:00}:{2:00.00}{3}", wholeDegrees, wholeMinutes, seconds, hemisphere);
                case LatitudeLongitudeFormat.ColonIntegerSeconds:
                    // Seconds are floored, not rounded, before formatting.
                    return string.Format(c, "{0}:{1:00}:{2:00}{3}", wholeDegrees, wholeMinutes, Math.Floor(seconds), hemisphere);
                case LatitudeLongitudeFormat.DegreesFractionalMinutes:
                case LatitudeLongitudeFormat.SignedDegreesFractionalMinutes:
                    // The sign is empty unless the format is signed; the letter, when present,
                    // gets a leading space, e.g. "12° 33.750' N".
                    return string.Format(c, "{0}{1}\u00b0 {2:0.000}'{3}", sign, wholeDegrees, minutes, hemisphere.Length > 0 ? " " + hemisphere : "");
                case LatitudeLongitudeFormat.DegreesMinutesSeconds:
                    // Without a letter the trailing space still remains.
                    return string.Format(c, "{0}\u00b0 {1}' {2:0}\" {3}", wholeDegrees, wholeMinutes, Math.Floor(seconds), hemisphere);
                case LatitudeLongitudeFormat.DegreesWithDCharMinutesSeconds:
                    return string.Format(c, "{0}d {1}' {2:0}\" {3}", wholeDegrees, wholeMinutes, Math.Floor(seconds), hemisphere);
                default:
                    // Decimal, SignedDecimal and any unlisted value land here, e.g. "12.56250N",
                    // or "-12.56250" when signed.
                    return string.Format(c, "{0:0.00000}{1}", value, hemisphere);
            }
        }
    }
}
