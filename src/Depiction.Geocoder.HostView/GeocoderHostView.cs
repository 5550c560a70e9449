/*
 * The host view of a geocoder: what the host holds of an activated geocoder add-in.
 */
using Depiction.API.Interface;

namespace Depiction.Geocoder.HostView
{
    public interface GeocoderHostView : IGeocoder
    {
    }
}
