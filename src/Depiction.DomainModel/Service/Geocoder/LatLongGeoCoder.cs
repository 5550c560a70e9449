/*
 * Places text that is itself a position: latitude then longitude, separated by a comma (or a
 * space when the two are marked N/S and E/W), each in decimal degrees or in degrees, minutes and
 * seconds as the LatitudeLongitudeFormat choices write them ("47.6, -122.3", "47:36:00N, 122:18W",
 * "47° 36' 0\" N 122° 18' W", "47d36m, -122d18m").
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.DomainModel.Service.Geocoder
{
    public class LatLongGeoCoder : IGeocoder
    {
        private const string Number = @"\d+(?:\.\d*)?|\.\d+";
        /// <summary>
        /// Each coordinate has six groups in order: leading hemisphere letter, sign, degrees,
        /// minutes, seconds, trailing hemisphere letter. Minutes and seconds are optional.
        /// </summary>
        private static readonly string Coordinate = string.Format(
            @"([NSEW])?\s*(-|\+)?\s*({0})(?:\s*(?:°|d|:|\s)\s*({0})(?:\s*(?:'|′|m|:|\s)\s*({0}))?\s*(?:""|″|s|'|′|m)?)?\s*°?\s*([NSEW])?", Number);
        /// <summary>
        /// The pattern is anchored, so the whole string must be the pair. Latitude fills groups 1
        /// to 6 and longitude 7 to 12. IgnoreCase also accepts lower-case n/s/e/w and d/m/s.
        /// </summary>
        private static readonly Regex pair = new Regex(@"^\s*" + Coordinate + @"\s*(?:,|;|\s)\s*" + Coordinate + @"\s*$", RegexOptions.IgnoreCase);

        public string GeocoderName { get { return "Latitude/longitude"; } }
        public bool IsAddressGeocoder { get { return false; } }
        public bool IsLatLongGeocoder { get { return true; } }

        public void ReceiveParameters(Dictionary<string, string> parameters)
        {
        }

        public GeocodeResults GeocodeAddress(string addressString)
        {
            // Null is matched as an empty string, which fails and yields the error result.
            var match = pair.Match(addressString ?? "");
            if (match.Success)
            {
                double latitude = ToDegrees(match, 1), longitude = ToDegrees(match, 7);
                // An E/W letter on the first value or an N/S letter on the second means the text
                // is longitude first, so the values are swapped. For example, "122.3W 47.6N" gives
                // -122.3 and 47.6, swapped to latitude 47.6 and longitude -122.3.
                if (IsHemisphere(match, 1, "EW") || IsHemisphere(match, 7, "NS"))
                {
                    var swap = latitude;
                    latitude = longitude;
                    longitude = swap;
                }
                var position = new LatitudeLongitude(latitude, longitude);
                // A match that LatitudeLongitude rejects falls through to the same error as a
                // non-match.
                if (position.IsValid())
                    return new GeocodeResults(position);
            }
            return new GeocodeResults(string.Format("\"{0}\" is not a latitude and longitude", addressString));
        }

        private static double ToDegrees(Match match, int first)
        {
            // Degrees, minutes and seconds sit at offsets 2, 3 and 4 from the coordinate's first
            // group. For example, 47:36:30 gives 47 + 36/60 + 30/3600 ≈ 47.6083.
            double value = Parse(match.Groups[first + 2]) + Parse(match.Groups[first + 3]) / 60 + Parse(match.Groups[first + 4]) / 3600;
            string hemisphere = (match.Groups[first].Value + match.Groups[first + 5].Value).ToUpperInvariant();
            // A minus sign and an S/W letter each negate, but together they still negate only
            // once: "-47S" gives -47, not 47.
            if (match.Groups[first + 1].Value == "-" || hemisphere.Contains("S") || hemisphere.Contains("W"))
                value = -value;
            return value;
        }

        private static bool IsHemisphere(Match match, int first, string letters)
        {
            string hemisphere = (match.Groups[first].Value + match.Groups[first + 5].Value).ToUpperInvariant();
            // Only the first letter of the joined leading and trailing letters decides, so a
            // leading letter outweighs a trailing one.
            return hemisphere.Length > 0 && letters.IndexOf(hemisphere[0]) >= 0;
        }

        private static double Parse(Group group)
        {
            // A missing or empty group counts as 0. The invariant culture makes '.' the decimal
            // separator whatever the user's locale.
            return group.Success && group.Value.Length > 0 ? double.Parse(group.Value, CultureInfo.InvariantCulture) : 0;
        }
    }
}
