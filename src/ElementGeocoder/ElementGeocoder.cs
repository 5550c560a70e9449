/*
 * Geocodes a free-text address by appending it as a location query parameter to a configured
 * service URI, sending a web request and reading Latitude and Longitude element text from the XML
 * reply. ReceiveParameters must supply a "URI" entry first. Until then, or while the connectivity
 * service reports no internet, GeocodeAddress returns null. HTTP protocol errors come back as a
 * results object carrying a message, and other web failures propagate to the caller.
 */
#region Using declarations

using System;
using System.AddIn;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.Geocoder.AddinView;

#endregion

namespace ElementGeocoder {
    [AddIn("ElementGeocoder", Version = "1.0.0")]
    public class ElementGeocoder : GeocoderAddinView, IGeocoder {
        /// <summary>
        /// Thrown by ParseResponse when there is no response stream.
        /// </summary>
        const String noResponseFromGeocoder = "No response received from GeoCoder.";
        /// <summary>
        /// Thrown by ParseResponse, wrapping the XmlException, when the reply is not well-formed
        /// XML.
        /// </summary>
        const String parseResponseFailedForGeoCoder = "Unable to process response from the geocoder.";

        /// <summary>
        /// Stays null until ReceiveParameters receives a "URI" key. It should already hold a query
        /// string, because "&amp;location=" is appended to it.
        /// </summary>
        string serviceUri;

        public string GeocoderName { get { return "Element geocoder"; } }
        public bool IsAddressGeocoder { get { return true; } }
        public bool IsLatLongGeocoder { get { return false; } }

        public void ReceiveParameters(Dictionary<string, string> parameters)
        {
            // A null dictionary or a missing key leaves any earlier value in place.
            if (parameters != null && parameters.ContainsKey("URI"))
                serviceUri = parameters["URI"];
        }

        public GeocodeResults GeocodeAddress(string addressString)
        {
            if (!ConnectivityService.IsInternetAvailable || String.IsNullOrEmpty(serviceUri))
                return null;

            // For example, "1 Main St" becomes "1%20Main%20St" after "&location=". A null address
            // makes EscapeDataString throw.
            string uri = string.Format("{0}&location={1}", serviceUri, Uri.EscapeDataString(addressString));
            System.Net.WebRequest webRequest = System.Net.WebRequest.Create(uri);
            try
            {
                using (WebResponse webResponse = webRequest.GetResponse())
                using (Stream responseStream = webResponse.GetResponseStream())
                    return new GeocodeResults(ParseResponse(responseStream));
            }
            catch (WebException ex)
            {
                // ProtocolError covers non-success HTTP status replies, which are reported as a
                // message. Any other status is rethrown with its original stack.
                if (ex.Status == WebExceptionStatus.ProtocolError)
                    return new GeocodeResults(string.Format("Could not find this location, please be more specific: {0}", addressString));
                throw;
            }
        }

        static LatitudeLongitude ParseResponse(Stream responseStream)
        {
            LatitudeLongitude latLong;
            if (responseStream != null)
            {
                var latitudeString = string.Empty;
                var longitudeString = string.Empty;

                // vanilla XML parsing of the output

                var reader = new XmlTextReader(responseStream);
                // With no resolver, the reader does not fetch external resources that the response
                // references.
                reader.XmlResolver = null;
                    try
                    {
                        while (reader.Read())
                        {
                            if (reader.NodeType == XmlNodeType.Element)
                            {
                                if ((reader.Name != "Succeeded") && (reader.Name != "ResultSet"))
                                {
                                    if (reader.Name == "Latitude" || reader.Name == "Longitude")
                                    {
                                        // ReadString leaves the reader on the matching end tag,
                                        // whose Name is unchanged, so the checks below still see
                                        // this element's name.
                                        var content = reader.ReadString();
                                        // If several such elements occur, the last one wins. If
                                        // none occurs, the string stays empty.
                                        if (reader.Name == "Latitude")
                                        {
                                            latitudeString = content;
                                        }
                                        if (reader.Name == "Longitude")
                                        {
                                            longitudeString = content;
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (XmlException ex)
                    {
                        throw new Exception(parseResponseFailedForGeoCoder, ex);
                    }
                    finally
                    {
                        // Runs on success and on failure, so the reader is always closed before
                        // leaving.
                        reader.Close();
                    }

                latLong = new LatitudeLongitude(latitudeString, longitudeString);
            }
            else
            {
                throw new Exception(noResponseFromGeocoder);
            }

            return latLong;
        }
    }
}
