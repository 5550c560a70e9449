/*
 * The add-in view of a geocoder: each geocoder add-in implements it.
 */
using System.AddIn.Pipeline;
using Depiction.API.Interface;

namespace Depiction.Geocoder.AddinView
{
    [AddInBase]
    public interface GeocoderAddinView : IGeocoder
    {
    }
}
