/*
 * The host view of a tile provider: what the host holds of an activated tiler add-in.
 */
using Depiction.API.Interface;

namespace Depiction.TileProvider.HostView
{
    public interface TileProviderHostView : ITileProvider
    {
    }
}
