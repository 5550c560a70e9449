/*
 * Wraps an OpenStreetMapTileService as a tile provider add-in. Every retrieve overload first
 * replaces tileService with a new service and subscribes tileService_TileReceived to it. It then
 * asks that service for the tiles covering the box, and the two-argument forms also pass the
 * minimum tiles across and 17. Each tile the service raises is passed on through TileReceived,
 * together with the service the field holds at that moment.
 */
using System;
using System.AddIn;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.Addin.Common.TileServices;
using Depiction.API.ValueObject;
using Depiction.TileProvider.AddinView;

namespace OpenStreetMapTiler
{
    [AddIn("OpenStreetMapTiler", Version = "1.0.0")]
    public class OpenStreetMapTiler : TileProviderAddinView, ITileProvider
    {
        /// <summary>
        /// Starting with a service lets CancelRequest work before any retrieve call has replaced
        /// it.
        /// </summary>
        TileService tileService = new OpenStreetMapTileService();

        #region Constructors

        public OpenStreetMapTiler()
        {
        }

        #endregion

        #region Properties

        public string SourceName
        {
            get { return "Street Map (OpenStreetMap)"; }
        }

        #endregion

        #region Events

        public event Action<TileData, ITileService> TileReceived;

        #endregion

        #region Methods

        public void RetrieveTiles(BoundingBox boundingBox)
        {
            // The new service is kept in the field, so later cancels and relayed tiles refer to
            // it.
            tileService = new OpenStreetMapTileService();
            tileService.TileReceived += new Action<TileData>(tileService_TileReceived);
            tileService.GetTiles(boundingBox);
        }

        public void RetrieveTiles(BoundingBox boundingBox, int minTilesAcross)
        {
            tileService = new OpenStreetMapTileService();
            tileService.TileReceived += new Action<TileData>(tileService_TileReceived);
            tileService.GetTiles(boundingBox, minTilesAcross, 17);
        }

        public void RetrieveTilesAsync(BoundingBox boundingBox)
        {
            tileService = new OpenStreetMapTileService();
            tileService.TileReceived += new Action<TileData>(tileService_TileReceived);
            tileService.GetTilesAsync(boundingBox);
        }

        public void RetrieveTilesAsync(BoundingBox boundingBox, int minTilesAcross)
        {
            tileService = new OpenStreetMapTileService();
            tileService.TileReceived += new Action<TileData>(tileService_TileReceived);
            tileService.GetTilesAsync(boundingBox, minTilesAcross, 17);
        }

        public void CancelRequest()
        {
            // Cancels only the service from the most recent retrieve call.
            tileService.Cancel();
        }

        #endregion

        #region EventHandlers

        private void tileService_TileReceived(TileData tileData)
        {
            // The null test skips raising the event when nothing is subscribed, which would
            // otherwise throw a NullReferenceException.
            if (TileReceived != null)
                TileReceived(tileData, tileService);
        }

        #endregion
    }
}
