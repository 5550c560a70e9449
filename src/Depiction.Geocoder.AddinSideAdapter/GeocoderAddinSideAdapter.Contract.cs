/*
 * The other half of the geocoder's add-in-side adapter: the contract it serves and the view it
 * adapts.
 */
using Depiction.Geocoder.AddinView;
using Depiction.Geocoder.Contract;

namespace Depiction.Geocoder.AddinSideAdapter
{
    public partial class GeocoderAddinSideAdapter : GeocoderContract
    {
        private readonly GeocoderAddinView addinView;
    }
}
