/*
 * A source of background map tiles: GetTiles asks for the tiles that cover a box and each tile is
 * handed to TileReceived.
 */
using System;

namespace DepictionSilverlight
{
    public interface ITiler
    {
        event Action<TileData> TileReceived;
        void GetTiles(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel);
    }
}
