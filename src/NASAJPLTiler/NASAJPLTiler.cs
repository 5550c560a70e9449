using System;
using System.AddIn;
using Depiction.Addin.Common.TileServices;
using Depiction.API.Interface;
using Depiction.TileProvider.AddinView;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.ValueObject;

namespace NASAJPLTiler
{
    /// <summary>
    /// The value that will be represented in the AddIn Pipline (displayed in the open dialog)
    /// </summary>
    [AddIn("NASAJPLTiler", Version = "1.0.0")]
    public class NASAJPLTiler : TileProviderAddinView, ITileProvider
    {
        /// <summary>
        /// The name property displayed and used to load the addin
        /// </summary>
        public string SourceName { get
        {
            return "Imagery (NASA Landsat 7)";
        } }

        private TileService tileService = new NASAJPLTileService();
 
        /// <summary>
        /// Gets tiles for a bounding box
        /// </summary>
        /// <param name="boundingBox">Geographic extents to retrieve tiles for</param>
        public void RetrieveTiles(BoundingBox boundingBox)
        {
            tileService = new NASAJPLTileService();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTiles(boundingBox);
        }

        /// <summary>
        /// Gets tiles for a bounding box
        /// </summary>
        /// <param name="boundingBox">Geographic Region to get tiles for</param>
        /// <param name="minTilesAcross">Minimum tiles at this Zoom Level</param>
        public void RetrieveTiles(BoundingBox boundingBox, int minTilesAcross)
        {
            tileService = new NASAJPLTileService();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTiles(boundingBox, minTilesAcross, 17);
        }

        /// <summary>
        /// Gets tiles for a bounding box
        /// </summary>
        /// <param name="boundingBox">Geographic extents to retrieve tiles for</param>
        public void RetrieveTilesAsync(BoundingBox boundingBox)
        {
            tileService = new NASAJPLTileService();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTilesAsync(boundingBox);
        }
 
        /// <summary>
        /// Gets tiles for a bounding box
        /// </summary>
        /// <param name="boundingBox">Geographic Region to get tiles for</param>
        /// <param name="minTilesAcross">Minimum tiles at this Zoom Level</param>
        public void RetrieveTilesAsync(BoundingBox boundingBox, int minTilesAcross)
        {
            tileService = new NASAJPLTileService();
            tileService.TileReceived += tileService_TileReceived;
            tileService.GetTilesAsync(boundingBox, minTilesAcross, 17);
        }
        
        /// <summary>
        /// Gets called when Depiction ends an operation.  Addin developer is responsible for causing GetTile or GetTiles to return as soon as possible.
        /// </summary>
        public void CancelRequest()
        {
            tileService.Cancel();
        }
        
        /// <summary>
        /// Returns tiles
        /// </summary>
        public event Action<TileData, ITileService> TileReceived;
        private void tileService_TileReceived(TileData tileData)
        {
            if (TileReceived != null)
                TileReceived(tileData, tileService);  //Submit the tile for processing
        }
    }
}
