/*
 * Bridges the host's geocoder view to an add-in contract: every GeocoderHostView member forwards
 * directly to the wrapped contract, with arguments and results passed through unchanged.
 */
using System.AddIn.Pipeline;
using Depiction.Geocoder.Contract;
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.Geocoder.HostView;

namespace Depiction.Geocoder.HostSideAdapter {

  /// <summary>
  /// The attribute lets the System.AddIn pipeline discover this class as the host-side adapter.
  /// </summary>
  [HostAdapter]
  public class GeocoderHostSideAdapter : GeocoderHostView {

    private readonly GeocoderContract contract;

    /// <summary>
    /// Every member reads this contract, and none checks it for null.
    /// </summary>
    public GeocoderHostSideAdapter(GeocoderContract contract) {
      this.contract = contract;
    }

    public string GeocoderName {
      get { return contract.GeocoderName; }
    }

    public void ReceiveParameters(Dictionary<string, string> parameters) {
      contract.ReceiveParameters(parameters);
    }

    public GeocodeResults GeocodeAddress(string addressString) {
      return contract.GeocodeAddress(addressString);
    }

    public bool IsAddressGeocoder {
      get { return contract.IsAddressGeocoder; }
    }

    public bool IsLatLongGeocoder {
      get { return contract.IsLatLongGeocoder; }
    }

  }
}
