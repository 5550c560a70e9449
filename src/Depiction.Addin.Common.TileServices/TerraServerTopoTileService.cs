/*
 * Supplies a single topo layer, 2, whose zoom search stops at 11. With no second entry, an
 * InvalidZoomException is rethrown by the base GetTiles instead of retried.
 */
namespace Depiction.Addin.Common.TileServices
{
    /// <summary>
    /// Provides Microsoft TerraServer Tiles to for Topo Imagery.
    /// </summary>
    public class TerraServerTopoTileService : TerraServerTileService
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
                               new LayerAndMaxResolution { LayerID = 2, MaxZoomLevel = 11 }, 
                           };
            }
        }
    }
}
