/*
 * Supplies the satellite layer list, tried in order: layer 4 with zooms down to 8 first, then
 * layer 1 with zooms down to 10 when the first raises InvalidZoomException.
 */
namespace Depiction.Addin.Common.TileServices
{
    /// <summary>
    /// Provides Microsoft TerraServer Tiles to for Satellite Imagery.
    /// </summary>
    public class TerraServerSatelliteTileService : TerraServerTileService
    {
        /// <summary>
        /// Gets the layers to use.
        /// </summary>
        protected override LayerAndMaxResolution[] layers
        {
            get
            {
                return new[]
                    {
                        new LayerAndMaxResolution { LayerID = 4, MaxZoomLevel = 8 }, 
                        new LayerAndMaxResolution { LayerID = 1, MaxZoomLevel = 10 }
                    };
            }
        }
    }
}
