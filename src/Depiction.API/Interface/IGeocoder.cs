/*
 * A named geocoder that takes string settings and turns text into GeocodeResults, with two flags
 * telling whether it handles addresses, coordinates or both.
 */
using System.Collections.Generic;

namespace Depiction.API.Interface
{
    public interface IGeocoder
    {
        string GeocoderName { get; }

        void ReceiveParameters(Dictionary<string,string> parameters);

        GeocodeResults GeocodeAddress(string addressString);
        bool IsAddressGeocoder { get; }
        bool IsLatLongGeocoder { get; }

    }
}
