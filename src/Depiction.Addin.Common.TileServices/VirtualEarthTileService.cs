/*
 * Serves hybrid (map type h) tiles addressed by quad key on a square Mercator grid, where zoom z
 * has 2 to the z tiles per side, with column 0 at longitude −180 and row 0 at the top.
 * GetZoomLevel picks the zoom from the box's longitude span, and the row and column converters
 * locate tiles. GetTile builds each tile's corners from the inverse converters, then either
 * returns a cached file or downloads a 256-pixel image and caches it without warping.
 */
namespace Depiction.Addin.Common.TileServices
{
    using System;
    using System.Drawing;
    using System.Web.Services.Protocols;

    using Depiction.API;
    using Depiction.API.Entity;
    using Depiction.API.ExtensionMethods;
    using Depiction.API.ValueObject;
    using Depiction.API.Enums;

    /// <summary>
    /// Used to retrieve and manipulate image tiles from VirtualEarth
    /// </summary>
    public class VirtualEarthTileService : TileService
    {
        /// <summary>
        /// The map type for hybrid (with roads).
        /// </summary>
        private const string MAPTYPEHYBRID = "h";

        /// <summary>
        /// The token for for the virtual earth service.
        /// </summary>
        private readonly string token;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualEarthTileService"/> class.
        /// </summary>
        /// <param name="token">
        /// The token for for the virtual earth service.
        /// </param>
        public VirtualEarthTileService(string token)
        {
            // Kept unchanged and appended to every request URL that GetUrl builds.
            this.token = token;
        }

        /// <summary>
        /// Gets the number of pixels per tile.
        /// </summary>
        protected override double PixelsPerTile
        {
            get
            {
                // Tiles here are 256 pixels square; GetTile downloads at this size.
                return 256d;
            }
        }

        /// <summary>
        /// Returns the tile column for a given latitude and longitude and zoom level.
        /// </summary>
        /// <param name="latLong">
        /// Latitude and longitude to use for the calculation.
        /// </param>
        /// <param name="zoom">
        /// The zoom.
        /// </param>
        /// <returns>
        /// long
        /// </returns>
        protected override int LongitudeToColAtZoom(LatitudeLongitude latLong, int zoom)
        {
            // patchSize is one tile's width in projected meters: the full-width constant halved
            // once per zoom step.
            double patchSize = 40075016.68557849 / (1 << zoom);
            double x = 6378137.0 * DegToRad(latLong.Longitude);
            // The added constant is half the full width, which moves longitude −180 to 0, so at
            // zoom 1 longitude 0 lands exactly on column 1. The int cast truncates, which acts as
            // floor while the sum is not negative.
            var col = (int)((20037508.342789244 + x) / patchSize);
            return col;
        }

        /// <summary>
        /// Returns the tile row for a given latitude and longitude and zoom level.
        /// </summary>
        /// <param name="latLong">
        /// Latitude and longitude to use for the calculation.
        /// </param>
        /// <param name="zoom">
        /// The zoom.
        /// </param>
        /// <returns>
        /// long
        /// </returns>
        protected override int LatitudeToRowAtZoom(LatitudeLongitude latLong, int zoom)
        {
            var latRad = DegToRad(latLong.Latitude);
            double patchSize = 40075016.68557849 / (1 << zoom);
            // offset is ln(tan + sec) of the latitude, the Mercator y, which grows northward.
            double offset = Math.Log((Math.Tan(latRad) + (1 / Math.Cos(latRad))));
            double y = 6378137.0 * offset;

            // Subtracting y from the half-width constant makes rows count downward from the top:
            // latitude 0 gives row 2 to the z−1, which is row 1 at zoom 1.
            var row = (int)((20037508.342789244 - y) / patchSize);
            return row;
        }

        /// <summary>
        /// Returns top latitude of a given row and zoom level.
        /// </summary>
        /// <param name="row">
        /// Row to search the latitude of.
        /// </param>
        /// <param name="zoom">
        /// The zoom.
        /// </param>
        /// <returns>
        /// double
        /// </returns>
        protected override double TileRowToTopLeftLat(int row, int zoom)
        {
            // Inverts LatitudeToRowAtZoom: it rebuilds y for the row's top edge and applies
            // atan(sinh(y / scale constant)), which undoes the ln(tan + sec) step. Row 0 gives the
            // top edge of the grid.
            double patchSize = 40075016.68557849 / (1 << zoom);
            double y = 20037508.342789244 - (row * patchSize);
            double radRet = Math.Atan(Math.Sinh(y / 6378137.0));
            return RadToDeg(radRet);
        }

        /// <summary>
        /// Returns the tile for the given row, column and zoom level.
        /// </summary>
        /// <param name="row">Row to get the tile for.</param>
        /// <param name="column">Column to get the tile for.</param>
        /// <param name="zoom">Zoom level to get the tile for.</param>
        /// <returns>
        /// The get tile.
        /// </returns>
        protected override TileData GetTile(int row, int column, int zoom)
        {
            // A tile's bottom-right corner is the top-left corner of the tile one row down and one
            // column right.
            var topLeft = new LatitudeLongitude(
                TileRowToTopLeftLat(row, zoom), TileColToTopLeftLong(column, zoom));
            var bottomRight = new LatitudeLongitude(
                TileRowToTopLeftLat(row + 1, zoom), TileColToTopLeftLong(column + 1, zoom));

            // The cache name holds only row, column and zoom, so any image cached earlier for
            // those coordinates is reused.
            var unwarpedCacheImageName = "VirtualEarth_" + row + "_" + column + "_" + zoom + ".jpg";

            var quadKey = TileToQuadKey(column, row, zoom);

            string filename = DepictionAccess.RetrieveCachedTile(unwarpedCacheImageName);

            // A cache hit returns straight away, with no network request.
            if (filename != null)
            {
                return new TileData(
                    zoom.ToString(), unwarpedCacheImageName, filename, topLeft, bottomRight);
            }

            string url = this.GetUrl(quadKey);

            // The image is fetched at PixelsPerTile in both directions, cached as is without
            // warping, and disposed once CacheTile has returned its path.
            using (Bitmap bitmapTileFromUrl = Depiction.API.Service.ImageDownloadService.DownloadImage(url, (int)this.PixelsPerTile, (int)this.PixelsPerTile))
            {
                return new TileData(
                    zoom.ToString(), unwarpedCacheImageName, DepictionAccess.CacheTile(bitmapTileFromUrl, unwarpedCacheImageName), topLeft, bottomRight);
            }
        }

        /// <summary>
        /// Returns left longitude of a tile.
        /// </summary>
        /// <param name="col">Column to search for the longitude for.</param>
        /// <param name="zoomLevel">Zoom level to search for the longitude for.</param>
        /// <returns>The tile left longitude.</returns>
        protected override double TileColToTopLeftLong(int col, int zoomLevel)
        {
            // Inverts LongitudeToColAtZoom: the column's left edge in projected meters, minus the
            // half-width constant and divided by the scale constant, gives radians. Column 0 is
            // longitude −180.
            double patchSize = 40075016.68557849 / (1 << zoomLevel);
            double x = (patchSize * col) - 20037508.342789244;
            double radRet = x / 6378137.0;
            return RadToDeg(radRet);
        }

        /// <summary>
        /// Gets a url for a quad key.
        /// </summary>
        /// <param name="quadKey">
        /// Quad Key to get the url for.
        /// </param>
        /// <returns>
        /// A url for the given <paramref name="quadKey"/> .
        /// </returns>
        private string GetUrl(string quadKey)
        {
            // The host name is the map type followed by the quad key's last digit, 0 to 3, so the
            // host varies from tile to tile. The path repeats the map type before the quad key and
            // the .jpg suffix.
            string url = string.Format(
                    "http://{0}{1}.ortho.tiles.virtualearth.net/tiles/{2}{3}{4}?g=1&token={5}",
                    MAPTYPEHYBRID,
                    quadKey[quadKey.Length - 1],
                    MAPTYPEHYBRID,
                    quadKey,
                    ".jpg",
                    this.token);
            return url;
        }

        /// <summary>
        /// Converts a tile column, row and zoom level to a combined quad key.
        /// </summary>
        /// <param name="tx">Tile column to use.</param>
        /// <param name="ty">Tile row to use.</param>
        /// <param name="zl">Zoom level to use.</param>
        /// <returns>Quad key.</returns>
        private static string TileToQuadKey(int tx, int ty, int zl)
        {
            // Interleaves the bits of column and row, from the most significant of zl bits down:
            // each level yields a digit 0–3, adding 1 for the column bit and 2 for the row bit.
            // Column 3, row 1, zoom 2 gives 1 then 3, so "13"; zoom 0 gives an empty string.
            string qkey = string.Empty;
            for (int i = zl; i > 0; i--)
            {
                int mask = 1 << (i - 1);
                int cell = 0;

                if ((tx & mask) != 0)
                {
                    cell++;
                }

                if ((ty & mask) != 0)
                {
                    cell += 2;
                }

                qkey += cell;
            }

            return qkey;
        }

        /// <summary>
        /// Determines the ideal zoom level from the given boundaries.
        /// </summary>
        /// <param name="boundingBox">
        /// An bounding box that represents the area we want to retrieve tiles from.
        /// </param>
        /// <param name="minTilesAcross">
        /// The minimum number of tiles across or down in either direction.
        /// </param>
        /// <param name="maxZoomLevel">
        /// The maximum zoom level to retrieve (0 for no limit).
        /// </param>
        /// <returns>The zoom level.</returns>
        protected override int GetZoomLevel(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
        {
            // Searches upward from zoom 1 and stops at the first zoom whose tile count across the
            // longitude span exceeds minTilesAcross; 360 degrees span 2 to the zoom tiles. A
            // 0.5-degree box needing 6 tiles gives 5.69 at zoom 12 and 11.4 at zoom 13, so 13. The
            // search never passes maxZoomLevel, and a maxZoomLevel of 1 or less returns 1 without
            // testing.
            int zoom = 1;
            for (; zoom < maxZoomLevel; zoom++)
            {
                // How many tiles wide at this zoom level?
                double tilesAcross = Math.Abs(boundingBox.Left - boundingBox.Right) * (1 << zoom) / 360.0;
                if (tilesAcross > minTilesAcross)
                {
                    break;
                }
            }

            return zoom;
        }
    }
}
