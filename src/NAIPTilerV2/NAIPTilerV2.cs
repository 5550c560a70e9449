/*
 * Wraps a tile service as a tile provider add-in. Each retrieve call builds a new
 * NAIPTileServiceV2, hooks its TileReceived to a private handler, and starts a synchronous or
 * asynchronous request. The handler passes each tile, with the service then held in tileService,
 * to the subscribers of this class's TileReceived, which are stored in a private backing event.
 */
using System;
using System.AddIn;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Addin.Common.TileServices;
using Depiction.TileProvider.AddinView;

namespace NAIPTilerV2
{
    [AddIn("NAIPTiler", Version = "1.0.0")]
    public class NAIPTilerV2 : TileProviderAddinView, ITileProvider
    {
        public void RetrieveTiles(BoundingBox boundingBox)
        {
            // Replacing tileService here makes CancelRequest, and the service sent out with later
            // tiles, refer to this request's service.
            tileService = new NAIPTileServiceV2();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTiles(boundingBox);
        }
        public void RetrieveTiles(BoundingBox boundingBox, int minTilesAcross)
        {
            tileService = new NAIPTileServiceV2();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTiles(boundingBox, minTilesAcross, 18);
        }

        public void RetrieveTilesAsync(BoundingBox boundingBox)
        {
            tileService = new NAIPTileServiceV2();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTilesAsync(boundingBox);
        }

        public void RetrieveTilesAsync(BoundingBox boundingBox, int minTilesAcross)
        {
            tileService = new NAIPTileServiceV2();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTilesAsync(boundingBox, minTilesAcross, 18);
        }

        public void CancelRequest()
        {
            // Reaches only the service from the latest retrieve call, or the one the field starts
            // with if none has run yet.
            tileService.Cancel();
        }


        public string SourceName
        {
            get { return "Imagery (NAIP)"; }
        }


        private void tileService_TileReceived(TileData tileData)
        {
            // With no subscriber the tile is dropped.
            if (mTileReceived != null)
                mTileReceived(tileData, tileService);
        }

        private event Action<TileData, ITileService> mTileReceived;

        public event Action<TileData, ITileService> TileReceived
        {
            add { mTileReceived += value; }
            remove { mTileReceived -= value; }
        }

        private TileService tileService = new NAIPTileServiceV2();
    }
}
