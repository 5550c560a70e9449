/*
 * The geocoder pipeline's contract between the add-in-side and host-side adapters.
 */
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using Depiction.API.Interface;

namespace Depiction.Geocoder.Contract
{
    /// <summary>
    /// GeocoderAddinSideAdapter implements this contract over a GeocoderAddinView, so any member
    /// added or changed here has to be matched in that adapter.
    /// </summary>
    [AddInContract]
    public interface GeocoderContract : IContract
    {
        string GeocoderName { get; }
        void ReceiveParameters(Dictionary<string, string> parameters);
        GeocodeResults GeocodeAddress(string addressString);
        bool IsAddressGeocoder { get; }
        bool IsLatLongGeocoder { get; }
    }
}
