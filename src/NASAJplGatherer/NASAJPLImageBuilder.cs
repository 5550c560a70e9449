/*
 * Produces an image element for a bounding box from tiles assembled by the TiledImageBuilder base
 * class, which gets its tiles from the NASAJPLTileService returned by the TileService override.
 */
using Depiction.API.Entity;
using Depiction.API.ValueObject;
using System;
using Depiction.Addin.Common.TileServices;

namespace NASAJplGatherer
{
    class NASAJPLImageBuilder : TiledImageBuilder
    {
        private readonly BoundingBox boundingBox;
        private readonly TileService tileService;

        public NASAJPLImageBuilder(BoundingBox boundingBox)
        {
            this.boundingBox = boundingBox;
            tileService = new NASAJPLTileService();
        }

        public ImageElementInfo GetMap()
        {
            var map = new ImageElementInfo("JPL OnEarth", "Imagery (NASA Landsat 7)");
            try
            {
                map.SetMap(boundingBox.TopLeft, boundingBox.BottomRight, GetTiledImage(boundingBox));
                return map;
            }
            catch (Exception e)
            {
                // Any exception from tiling or SetMap marks the map as failed, and the caller gets
                // null instead of an exception.
                map.Fail(e);
                return null;
            }
        }

        protected override TileService TileService
        {
            get { return tileService; }
        }
    }


}
