/*
 * Acts as a geocoder that answers only from addresses already stored, mapping address strings to
 * coordinates. The constructor loads the map from an XML file under the user data path, and
 * SaveCache writes it back. Add never replaces an existing entry, so the first coordinates stored
 * for an address are kept.
 */
using System;
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Utility;
using Depiction.Core.Service;
using System.IO;
using Depiction.API;

namespace Depiction.Core.ValueObject
{
	public class GeocoderCache : IGeocoder
	{
		#region IGeocoder Members

		public GeocoderCache()
		{
			cache = new ThreadSafeDictionary<string, LatitudeLongitude>();
			LoadCache();
		}

		public string GeocoderName
		{
			get { return "Geocoder cache"; }
		}

		public void ReceiveParameters(Dictionary<string, string> parameters)
		{

		}

		public GeocodeResults GeocodeAddress(string addressString)
		{
			// On a miss, the result carries a message instead of coordinates.
			if (cache.ContainsKey(addressString))
			{
				LatitudeLongitude latitudeLongitude;
				cache.TryGetValue(addressString, out latitudeLongitude);
				return new GeocodeResults(latitudeLongitude);
			}

			return new GeocodeResults( "Geocoder cache does not contain address");
		}

		public bool IsAddressGeocoder
		{
			get { return true; }
		}

		public bool IsLatLongGeocoder
		{
			get { return true; }
		}

		public void Add(string address, LatitudeLongitude latlong)
		{
			if (!cache.ContainsKey(address))
				cache.Add(address, latlong);
		}
		#endregion

		protected ThreadSafeDictionary<string, LatitudeLongitude> cache;

		/// <summary>
		/// Field initializers run before the constructor body, so LoadCache already sees this path.
		/// </summary>
		protected readonly string filePath = Path.Combine(DepictionAccess.ApplicationPathService.GetUserDataPath(), "GeocoderCache.xml");

		private void LoadCache()
		{
			if(File.Exists(filePath))
			{
				// A readable file replaces the empty map. An unreadable file is deleted, which
				// leaves the constructor's empty map in place.
				try
				{
					var serialized = SerializationService.LoadFromXmlFile<SerializableDictionary<string, LatitudeLongitude>>(filePath, "geocoderCache");
					cache = new ThreadSafeDictionary<string, LatitudeLongitude>(serialized);
				}
				catch(Exception)
				{
					// the cache file could not be read, so discard it
					if(File.Exists(filePath))
						File.Delete(filePath);
				}
			}
		}

		public void SaveCache()
		{
			try
			{
				var serializeMe = new SerializableDictionary<string, LatitudeLongitude>(cache);
				// Only IOException is caught here; other exceptions reach the caller.
				SerializationService.SaveToXmlFile(serializeMe, filePath, "geocoderCache");
			}
			catch (IOException)
			{
				// don't crash for any reason when writing the cache
			}
		}
	}
}
