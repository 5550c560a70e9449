/*
 * The add-in view of a tile provider: each tiler add-in implements it.
 */
using System.AddIn.Pipeline;
using Depiction.API.Interface;

namespace Depiction.TileProvider.AddinView
{
    [AddInBase]
    public interface TileProviderAddinView : ITileProvider
    {
    }
}
