/*
 * Checks the geocoding chain. DepictionGeocoder is built from a cache, the lat/long text parser
 * and two address geocoders, and the tests count how often each address geocoder is reached. A
 * lookup that one geocoder cannot answer falls through to the next, and a repeated lookup is
 * answered without calling either of them again. Text that reads as a coordinate pair is placed
 * without touching the address geocoders. The parser's own tests cover several coordinate
 * notations, and they refuse a street address and the pair "95, 10".
 */
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.ValueObject;
using Depiction.DomainModel.Service.Geocoder;
using Xunit;

namespace Depiction.Tests
{
    [Collection("CommonData")]
    public class GeocoderTests
    {
        /// <summary>
        /// An address geocoder that answers only the addresses in its dictionary and counts every
        /// call, so the test can tell which geocoders the chain reached and whether a stored answer
        /// spared a call.
        /// </summary>
        private class CountingGeocoder : IGeocoder
        {
            private readonly Dictionary<string, LatitudeLongitude> known;

            public CountingGeocoder(Dictionary<string, LatitudeLongitude> known) { this.known = known; }

            public int Calls { get; private set; }
            public string GeocoderName { get { return "counting"; } }
            public void ReceiveParameters(Dictionary<string, string> parameters) { }
            public bool IsAddressGeocoder { get { return true; } }
            public bool IsLatLongGeocoder { get { return false; } }

            public GeocodeResults GeocodeAddress(string addressString)
            {
                Calls++;
                LatitudeLongitude position;
                // An unknown address yields a result built from a message, which is not a valid
                // position; the chain then moves on to the next geocoder.
                return known.TryGetValue(addressString, out position) ? new GeocodeResults(position) : new GeocodeResults("not here");
            }
        }

        [Fact]
        public void GeocodersAreTriedInTurnAndTheAnswerIsRemembered()
        {
            using (var folder = new TestFolder())
            {
                // Points the shared application path service at a fresh folder before the cache is
                // built, so the lookups below start with no stored answers.
                CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                var first = new CountingGeocoder(new Dictionary<string, LatitudeLongitude>());
                var second = new CountingGeocoder(new Dictionary<string, LatitudeLongitude> { { "1 Main St", new LatitudeLongitude(40, -100) } });
                // The test relies on the cache answering before the others, and on the lat/long
                // parser being tried before the two address geocoders.
                var geocoder = new DepictionGeocoder(new GeocoderCache(), new LatLongGeoCoder(), first, second);

                Assert.Equal(new LatitudeLongitude(40, -100), geocoder.GeocodeAddress("1 Main St").Position);
                // The second identical lookup leaves both counts at 1, so it is answered from the
                // cache.
                Assert.Equal(new LatitudeLongitude(40, -100), geocoder.GeocodeAddress("1 Main St").Position);
                Assert.Equal(1, first.Calls);
                Assert.Equal(1, second.Calls);

                // "47.5, -122.25" is read as a coordinate pair, so first.Calls stays at 1.
                Assert.Equal(new LatitudeLongitude(47.5, -122.25), geocoder.GeocodeAddress("47.5, -122.25").Position);
                Assert.Equal(1, first.Calls);

                // Neither geocoder knows "nowhere", and the text is no coordinate pair, so the
                // result is not valid.
                var missing = geocoder.GeocodeAddress("nowhere");
                Assert.False(missing.IsValid);
            }
        }

        /// <summary>
        /// Each row writes the same kind of point in another notation. For example, 47:30:00N is 47
        /// + 30/60 = 47.5, and 122:15W is -(122 + 15/60) = -122.25. In the fourth row the longitude
        /// comes first, and the last row is a southern, eastern pair separated by a space.
        /// </summary>
        [Theory]
        [InlineData("47.5,-122.25", 47.5, -122.25)]
        [InlineData("47:30:00N, 122:15W", 47.5, -122.25)]
        [InlineData("47° 30' 0\" N 122° 15' 0\" W", 47.5, -122.25)]
        [InlineData("122d15m W, 47d30m N", 47.5, -122.25)]
        [InlineData("-33.5 151.25", -33.5, 151.25)]
        public void LatLongTextIsPlaced(string text, double latitude, double longitude)
        {
            var position = new LatLongGeoCoder().GeocodeAddress(text).Position;
            Assert.Equal(latitude, position.Latitude, 9);
            Assert.Equal(longitude, position.Longitude, 9);
        }

        [Fact]
        public void TextThatIsNoPositionIsRefused()
        {
            // "95, 10" is shaped like a coordinate pair but is still refused.
            Assert.False(new LatLongGeoCoder().GeocodeAddress("1 Main St, Springfield").IsValid);
            Assert.False(new LatLongGeoCoder().GeocodeAddress("95, 10").IsValid);
        }
    }
}
