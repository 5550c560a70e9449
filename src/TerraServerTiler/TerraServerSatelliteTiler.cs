/*
 * Fetches satellite imagery tiles for a bounding box and relays each tile to subscribers. Every
 * retrieval call, sync or async alike, swaps in a new tile service, hooks its TileReceived to a
 * private handler, then starts GetTiles. The handler re-raises each tile with the service held in
 * the shared field, which CancelRequest also targets.
 */
using System;
using System.AddIn;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.TileProvider.AddinView;
using Depiction.Addin.Common.TileServices;

namespace TerraServerTiler
{
    [AddIn("TerraServerSatelliteTiler", Version = "1.0.0")]
    public class TerraServerSatelliteTiler : TileProviderAddinView, ITileProvider
    {
        #region ITileProvider Members

        /// <summary>
        /// Set at construction so that CancelRequest still has a service to cancel before any
        /// retrieval has been made.
        /// </summary>
        private ITileService tileService = new TerraServerSatelliteTileService();

        public string SourceName
        {
            get { return @"Imagery (TerraServer Urban)"; }
        }

        public void RetrieveTiles(BoundingBox boundingBox)
        {
            tileService = new TerraServerSatelliteTileService();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTiles(boundingBox);
        }

        public void RetrieveTiles(BoundingBox boundingBox, Int32 minTilesAcross)
        {
            tileService = new TerraServerSatelliteTileService();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTiles(boundingBox, minTilesAcross, 17);
        }

        public void RetrieveTilesAsync(BoundingBox boundingBox)
        {
            tileService = new TerraServerSatelliteTileService();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTiles(boundingBox);
        }

        public void RetrieveTilesAsync(BoundingBox boundingBox, Int32 minTilesAcross)
        {
            tileService = new TerraServerSatelliteTileService();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTiles(boundingBox, minTilesAcross, 17);
        }

        public void CancelRequest()
        {
            tileService.Cancel();
        }

        /// <summary>
        /// Starting with an empty delegate lets the handler raise the event without checking for
        /// subscribers.
        /// </summary>
        public event Action<TileData, ITileService> TileReceived = delegate { };
        /// <summary>
        /// Reads the field when the tile arrives, so after a newer request the newer service is
        /// passed along instead of the one that produced the tile.
        /// </summary>
        void tileService_TileReceived(TileData tileData) { TileReceived(tileData, tileService); }

        #endregion
    }
}
