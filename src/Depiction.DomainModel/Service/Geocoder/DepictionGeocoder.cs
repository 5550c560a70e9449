/*
 * The story's geocoder: an address is looked up in the geocoder cache first, then given to each
 * geocoder in turn until one places it; the answer is remembered in the cache.
 */
using System.Collections.Generic;
using System.Linq;
using Depiction.API.Interface;
using Depiction.Core.ValueObject;

namespace Depiction.DomainModel.Service.Geocoder
{
    public class DepictionGeocoder : IGeocoder
    {
        private readonly GeocoderCache cache;
        private readonly IGeocoder[] geocoders;

        public DepictionGeocoder(GeocoderCache cache, params IGeocoder[] geocoders)
        {
            this.cache = cache;
            this.geocoders = geocoders;
        }

        public string GeocoderName { get { return "Depiction geocoder"; } }
        /// <summary>
        /// The capabilities are the union of the wrapped geocoders'; with no geocoders both flags
        /// are false.
        /// </summary>
        public bool IsAddressGeocoder { get { return geocoders.Any(g => g.IsAddressGeocoder); } }
        public bool IsLatLongGeocoder { get { return geocoders.Any(g => g.IsLatLongGeocoder); } }

        public void ReceiveParameters(Dictionary<string, string> parameters)
        {
            // Every geocoder gets the same dictionary, in constructor order.
            foreach (var geocoder in geocoders)
                geocoder.ReceiveParameters(parameters);
        }

        public GeocodeResults GeocodeAddress(string addressString)
        {
            if (string.IsNullOrWhiteSpace(addressString))
                return new GeocodeResults("No address was given");
            // A valid cached answer is returned as is and no geocoder is asked.
            var cached = cache.GeocodeAddress(addressString);
            if (cached.IsValid)
                return cached;
            var errors = new List<string>();
            // Geocoders are tried in the order given to the constructor. The first valid result is
            // cached under the exact address string and returned, and the rest are not called. A
            // null result is skipped.
            foreach (var geocoder in geocoders)
            {
                var results = geocoder.GeocodeAddress(addressString);
                if (results != null && results.IsValid)
                {
                    cache.Add(addressString, results.Position);
                    return results;
                }
                // Only failures that carry a message are collected, each prefixed with its
                // geocoder's name.
                if (results != null && !string.IsNullOrEmpty(results.ErrorMessage))
                    errors.Add(geocoder.GeocoderName + ": " + results.ErrorMessage);
            }
            // For example, if geocoder A fails with "timeout" and B fails with an empty message,
            // the error is just "A: timeout". With no messages at all, or no geocoders, it is
            // "Could not find" followed by the address.
            return new GeocodeResults(errors.Count == 0 ? string.Format("Could not find {0}", addressString) : string.Join("\n", errors));
        }
    }
}
