/*
 * Exposes an add-in's geocoder view through the System.AddIn contract pipeline. Every shown member
 * forwards directly to the wrapped view and returns its answers unchanged.
 */
using System.AddIn.Pipeline;
using System.AddIn.Contract;
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.Geocoder.Contract;
using Depiction.Geocoder.AddinView;

namespace Depiction.Geocoder.AddinSideAdapter
{
	[AddInAdapterAttribute()]
	public partial class GeocoderAddinSideAdapter : ContractBase, IContract
	{
		/// <summary>
		/// Every member dereferences the stored view, so a null view only fails on first use.
		/// </summary>
		public GeocoderAddinSideAdapter(GeocoderAddinView addinView)
		{
			this.addinView = addinView;
		}
		#region IGeocoder Members

		public string GeocoderName
		{
			get
			{
				return addinView.GeocoderName;
			}
		}

		public void  ReceiveParameters(Dictionary<string, string> parameters)
		{
			addinView.ReceiveParameters(parameters);
        }

		/// <summary>
		/// The view's results are returned as-is, with no conversion.
		/// </summary>
		public GeocodeResults GeocodeAddress(string addressString)
		{
			return addinView.GeocodeAddress(addressString);
		}

		public bool IsAddressGeocoder
		{
			get
			{
				return addinView.IsAddressGeocoder;
			}
		}

		public bool IsLatLongGeocoder
		{
			get
			{
				return addinView.IsLatLongGeocoder;
			}
		}

		#endregion
	}
}
