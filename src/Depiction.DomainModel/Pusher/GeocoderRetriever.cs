/*
 * Activates the geocoder add-in that a quickstart item names and hands it the item's parameters
 * (its service address among them).
 */
using System;
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.DomainModel.Repository;
using Depiction.Geocoder.HostView;

namespace Depiction.DomainModel.Pusher
{
    public static class GeocoderRetriever
    {
        /// <summary>
        /// The geocoder installed under addinName, ready to use, or null when there is none.
        /// </summary>
        public static IGeocoder RetrieveGeocoder(string addinName, Dictionary<string, string> parameters)
        {
            Func<GeocoderHostView> activate;
            if (!AddinRepository.InstalledGeocoders.TryGetValue(addinName, out activate))
                return null;

            var geocoder = activate();
            geocoder.ReceiveParameters(parameters);
            return geocoder;
        }
    }
}
