/*
 * Geocodes addresses through the product's web service (WebServiceFacade's endpoint).
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.DomainModel.WebService;

namespace Depiction.DomainModel.Service.Geocoder
{
    public class DepictionWebServiceGeocoder : IGeocoder
    {
        public string GeocoderName { get { return "Depiction web service geocoder"; } }

        public bool IsAddressGeocoder { get { return true; } }

        public bool IsLatLongGeocoder { get { return false; } }

        /// <summary>
        /// This geocoder takes no parameters, so the dictionary is ignored.
        /// </summary>
        public void ReceiveParameters(Dictionary<string, string> parameters) { }

        public GeocodeResults GeocodeAddress(string addressString)
        {
            try
            {
                // The first two entries of the returned array are read as latitude and then
                // longitude. A null or shorter array counts as not found.
                var position = WebServiceFacade.Call(s => s.Geocode(addressString));
                if (position == null || position.Length < 2)
                    return new GeocodeResults(string.Format("Could not find \"{0}\"", addressString));
                return new GeocodeResults(new LatitudeLongitude(position[0], position[1]));
            }
            catch (Exception ex) when (ex is CommunicationException || ex is TimeoutException)
            {
                // Only communication and timeout failures become a result carrying the exception's
                // message. Any other exception reaches the caller.
                return new GeocodeResults(ex.Message);
            }
        }
    }
}
