/*
 * The asynchronous half of TerraServerTileService: the same requests as GetTiles, run on a worker
 * thread so that the caller goes on while the tiles arrive through TileReceived.
 */
using System.Threading.Tasks;
using Depiction.API.ValueObject;

namespace Depiction.Addin.Common.TileServices
{
    public abstract partial class TerraServerTileService
    {
        public void GetTilesAsync(BoundingBox boundingBox)
        {
            Task.Run(() => GetTiles(boundingBox));
        }

        public void GetTilesAsync(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
        {
            Task.Run(() => GetTiles(boundingBox, minTilesAcross, maxZoomLevel));
        }
    }
}
