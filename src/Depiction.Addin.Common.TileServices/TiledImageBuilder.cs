/*
 * Builds one image of a box from a tile service's tiles: it asks the service for the box's tiles
 * and draws each cached tile file where its corners fall, at the box's MapImageSize (or, when that
 * is empty, at the size the tiles make together), cropping to the box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Depiction.API.Entity;
using Depiction.API.ValueObject;

namespace Depiction.Addin.Common.TileServices
{
    public abstract class TiledImageBuilder
    {
        protected abstract TileService TileService { get; }

        public Bitmap GetTiledImage(BoundingBox boundingBox)
        {
            var tiles = new List<TileData>();
            Action<TileData> collect = tiles.Add;
            TileService.TileReceived += collect;
            try
            {
                TileService.GetTiles(boundingBox);
            }
            finally
            {
                TileService.TileReceived -= collect;
            }

            var size = boundingBox.MapImageSize;
            int width = size.Width > 0 ? (int)size.Width : TileService.TotalSize.Width;
            int height = size.Height > 0 ? (int)size.Height : TileService.TotalSize.Height;
            double pixelsPerLong = width / (boundingBox.Right - boundingBox.Left);
            double pixelsPerLat = height / (boundingBox.Top - boundingBox.Bottom);

            var image = new Bitmap(width, height);
            using (var graphics = Graphics.FromImage(image))
            {
                foreach (var tile in tiles)
                {
                    using (var tileImage = Image.FromFile(tile.CachedFilePath))
                    {
                        float left = (float)((tile.TopLeft.Longitude - boundingBox.Left) * pixelsPerLong);
                        float top = (float)((boundingBox.Top - tile.TopLeft.Latitude) * pixelsPerLat);
                        float right = (float)((tile.BottomRight.Longitude - boundingBox.Left) * pixelsPerLong);
                        float bottom = (float)((boundingBox.Top - tile.BottomRight.Latitude) * pixelsPerLat);
                        graphics.DrawImage(tileImage, new RectangleF(left, top, right - left, bottom - top));
                    }
                }
            }
            return image;
        }
    }
}
