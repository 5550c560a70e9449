/*
 * Turns a bounding box into georeferenced map image info. The TiledImageBuilder base class fetches
 * and stitches the tiles, using the tile source this class supplies through the TileService
 * override.
 */
#region

using System;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.ValueObject;
using Depiction.Addin.Common.TileServices;

#endregion

namespace OpenStreetMapsGatherer
{
    /// <summary>
    /// Constructs a map from tiles (a TiledImageBuilder) from the OpenStreetMaps website. 
    /// </summary>
    internal class OpenStreetMapImageBuilder : TiledImageBuilder
    {
        private readonly BoundingBox boundingBox;
        private readonly TileService tileService;

        public OpenStreetMapImageBuilder(BoundingBox boundingBox)
        {
            this.boundingBox = boundingBox;
            tileService = new OpenStreetMapTileService();
        }

        public ImageElementInfo GetMap()
        {
            ImageElementInfo element = new ImageElementInfo("OpenStreetMaps", "Street Map (OpenStreetMap)");
            try
            {
                // The box corners anchor the stitched image, so the image covers exactly the
                // requested region.
                element.SetMap(boundingBox.TopLeft, boundingBox.BottomRight, GetTiledImage(boundingBox));

                return element;
            }
            catch (Exception ex)
            {
                // The exception goes to Fail on the info, yet null is returned, so callers only
                // see the null.
                element.Fail(ex);
                return null;
            }
        }

        /// <summary>
        /// Created once in the constructor, so every read by the base class gets the same service.
        /// </summary>
        protected override TileService TileService
        {
            get { return tileService; }
        }
    }
}
