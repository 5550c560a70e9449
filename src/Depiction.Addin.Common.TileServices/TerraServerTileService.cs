/*
 * Fetches TerraServer tiles over a latitude/longitude box on a UTM grid, where a tile's side in
 * meters is the zoom's meters-per-pixel times 200. GetTiles picks a zoom from the box width and
 * turns the bottom-left and top-right corners into row and column ranges. For each tile it calls
 * GetUTMTile, which reads the tile cache or downloads, warps and caches the image, and then raises
 * TileReceived with the result. Subclasses supply the ordered layer list; currentLayer steps
 * through it on InvalidZoomException and returns to 0 when each call ends. Cancel sets a flag that
 * is read after every tile and cleared when the call ends.
 */
namespace Depiction.Addin.Common.TileServices
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Runtime.CompilerServices;

    using Depiction.API;
    using Depiction.API.Entity;
    using Depiction.API.ExtensionMethods;
    using Depiction.API.Interface;
    using Depiction.API.ValueObject;
    using Depiction.API.Enums;

    /// <summary>
    /// Used to retrieve and manipulate image tiles from TerraServer
    /// </summary>
    public abstract partial class TerraServerTileService : ITileService
    {
        #region Static Fields

        /// <summary>
        /// The number of pixels per terraserver tile.
        /// </summary>
        private const double pixelsPerTile = 200d;

        #endregion

        #region Fields

        /// <summary>
        /// When true, directs the retrieval of tiles to stop.
        /// </summary>
        private bool cancelled;

        /// <summary>
        /// The index of the layer currently used to retrieve tiles.
        /// </summary>
        private int currentLayer;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the layers to use.
        /// </summary>
        protected abstract LayerAndMaxResolution[] layers { get; }

        /// <summary>
        /// Gets a value indicating whether CurrentlyRetrieving.
        /// </summary>
        public bool CurrentlyRetrieving { get; private set; }

        /// <summary>
        /// Gets or sets the size of the total image (when it's all stitched together) that is currently being
        /// retrieved.  Will only be valid after GetTiles or GetTilesAsync has been called and before CurrentlyRetrieving
        /// is false -- and even then might still be changing if multi-threaded.
        /// Will be equal to the size expected -- but some tiles might be missing.
        /// </summary>
        public Size TotalSize { get; private set; }

        public bool IsCanceled
        {
            get
            {
                // Cancel sets this flag; it is cleared when a call to GetTiles ends.
                return cancelled;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Gets the set of tiles that represent the largest zoom level that fits within the bounds.
        /// </summary>
        /// <param name="boundingBox">
        /// The bounding box.
        /// </param>
        public void GetTiles(BoundingBox boundingBox)
        {
            // Asks for more than 6 tiles across the box's width, passing 0 as maxZoomLevel.
            this.GetTiles(boundingBox, 6, 0);
        }

        /// <summary>
        /// Gets the set of tiles that represent
        /// the largest zoom level that fits within the bounds which is no larger than <paramref name="maxZoomLevel"/>, and with more than <paramref name="minTilesAcross"/>
        /// tiles in each direction of the boundingbox.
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
        public void GetTiles(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
        {
            UTMLocation topLeftUTM = boundingBox.TopLeft.ConvertToUTM();
            // Rows and columns are worked out within one UTM zone, so a box whose top corners fall
            // in different zones is refused before any state changes.
            if (topLeftUTM.UTMZoneNumber != boundingBox.TopRight.ConvertToUTM().UTMZoneNumber)
            {
                throw new Exception("We don't deal with crossing UTM boundaries quite yet ...");
            }

            try
            {
                // Set before any work; the finally block clears it on every exit path, including
                // cancel and failure.
                CurrentlyRetrieving = true;

                // The zoom search is bounded by the current layer's MaxZoomLevel, so the result is
                // never a finer zoom than that layer allows (for limits up to 19).
                int zoom = GetZoomLevel(boundingBox, minTilesAcross, this.layers[this.currentLayer].MaxZoomLevel);

                // Rows come from northing and columns from easting. Going from the bottom-left to
                // the top-right corner makes rows count upward toward the north, and both ranges
                // are inclusive.
                int startRow = LatitudeToRowAtZoom(boundingBox.BottomLeft, zoom);
                int startCol = LongitudeToColAtZoom(boundingBox.BottomLeft, zoom);
                int endCol = LongitudeToColAtZoom(boundingBox.TopRight, zoom);
                int endRow = LatitudeToRowAtZoom(boundingBox.TopRight, zoom);

                // The zone comes from the top-left corner; the check above guarantees it matches
                // the top-right one.
                int utmZone = boundingBox.TopLeft.ConvertToUTM().UTMZoneNumber;

                // Counts are inclusive, so columns 10 through 12 give 3 tiles and a width of 600
                // pixels; the size is fixed before any tile arrives.
                this.TotalSize = new Size(
                    (int)((endCol + 1 - startCol) * pixelsPerTile), 
                    (int)((endRow + 1 - startRow) * pixelsPerTile));

                // Tiles are fetched south to north and west to east, one at a time on the calling
                // thread. TileReceived is invoked with no null check, so a subscriber must be
                // attached first.
                for (int row = startRow; row <= endRow; row++)
                {
                    for (int col = startCol; col <= endCol; col++)
                    {
                        TileData tile = this.GetUTMTile(row, col, utmZone, zoom, this.layers[this.currentLayer].LayerID);

                        // A null tile raises no event.
                        if (tile != null)
                        {
                            this.TileReceived(tile);
                        }

                        // Cancellation is seen only between tiles, after the current one has been
                        // fetched and delivered.
                        if (this.cancelled)
                        {
                            this.CurrentlyRetrieving = false;
                            return;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only an InvalidZoomException with another layer left leads to a retry.
                // currentLayer moves to the next layer and the whole request restarts from the
                // first row; tiles already raised are not withdrawn.
                if (e is InvalidZoomException && this.layers.Length > this.currentLayer + 1)
                {
                    this.currentLayer++;

                    // The recursive call's own finally sets currentLayer back to 0 when it
                    // returns.
                    this.GetTiles(boundingBox, minTilesAcross, maxZoomLevel);
                }
                else
                {
                    // Any other failure, or an InvalidZoomException on the last layer, is rethrown
                    // as a plain Exception that keeps only the message.
                    throw new Exception(e.Message);
                }
            }
            finally
            {
                // This also runs after the cancel return and after a rethrow, so every call starts
                // from the first layer and uncancelled.
                this.currentLayer = 0;
                this.cancelled = false;
                this.CurrentlyRetrieving = false;
            }
        }

        /// <summary>
        /// Cancels any retrieval of tiles.
        /// </summary>
        public void Cancel()
        {
            // Only sets the flag; GetTiles notices it once its current tile finishes.
            cancelled = true;
        }

        #endregion

        /// <summary>
        /// Returns a UTM multiplier (how many UTM units there are in a single side of the tile implied by zoom).
        /// </summary>
        /// <param name="zoom">
        /// The zoom.
        /// </param>
        /// <returns>
        /// A UTM multiplier (how many UTM units there are in a single side of the tile implied by zoom).
        /// </returns>
        private static int GetUTMMultiplier(int zoom)
        {
            // Side length of one tile in UTM meters. It doubles with each zoom step from 50 at
            // zoom 8, and always equals GetMetersPerPixelAtZoomLevel(zoom) times 200. Zooms
            // outside 8 to 19 give 0.
            switch (zoom)
            {
                case 8:
                    return 50;
                case 9:
                    return 100;
                case 10:
                    return 200;
                case 11:
                    return 400;
                case 12:
                    return 800;
                case 13:
                    return 1600;
                case 14:
                    return 3200;
                case 15:
                    return 6400;
                case 16:
                    return 12800;
                case 17:
                    return 25600;
                case 18:
                    return 51200;
                case 19:
                    return 102400;

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Gets the meters per pixel at zoom level.
        /// </summary>
        /// <param name="zoom">Zoom level to get meters per pixel for.</param>
        /// <returns>
        /// The get meters per pixel at zoom level.
        /// </returns>
        private static double GetMetersPerPixelAtZoomLevel(int zoom)
        {
            // Ground size of one pixel, doubling each step from 0.25 at zoom 8, so a larger zoom
            // number is coarser. Zooms outside 8 to 19 give 0.
            switch (zoom)
            {
                case 8:
                    return 0.25d;
                case 9:
                    return 0.5d;
                case 10:
                    return 1d;
                case 11:
                    return 2d;
                case 12:
                    return 4d;
                case 13:
                    return 8d;
                case 14:
                    return 16d;
                case 15:
                    return 32d;
                case 16:
                    return 64d;
                case 17:
                    return 128d;
                case 18:
                    return 256d;
                case 19:
                    return 512d;

                default:
                    return 0d;
            }
        }

        /// <summary>
        /// Converts a latitude/longitude to a column at a given zoom level.
        /// </summary>
        /// <param name="latLong">
        /// Latitude and longitude to use for the calculation.
        /// </param>
        /// <param name="zoom">
        /// The zoom.
        /// </param>
        /// <returns>
        /// Column based on <paramref name="zoom"/> .
        /// </returns>
        private static int LongitudeToColAtZoom(LatitudeLongitude latLong, int zoom)
        {
            // Floor of easting over the tile side: easting 550,000 at zoom 13 (side 1600) gives
            // 343.75, so column 343.
            var col = (int)Math.Floor((latLong.ConvertToUTM().Easting) / GetUTMMultiplier(zoom));
            return col;
        }

        /// <summary>
        /// Converts a latitude/longitude to a row at a given zoom level.
        /// </summary>
        /// <param name="latLong">
        /// Latitude and longitude to use for the calculation.
        /// </param>
        /// <param name="zoom">
        /// The zoom.
        /// </param>
        /// <returns>
        /// Row based on <paramref name="zoom"/> .
        /// </returns>
        private static int LatitudeToRowAtZoom(LatitudeLongitude latLong, int zoom)
        {
            // Same scheme on northing: northing 5,000,000 at zoom 13 gives row 3125, whose tile
            // spans northings 5,000,000 to 5,001,600.
            var row = (int)Math.Floor((latLong.ConvertToUTM().Northing) / GetUTMMultiplier(zoom));
            return row;
        }

        /// <summary>
        /// Gets the tile for the given row, column, utm zone and zoom level.
        /// </summary>
        /// <param name="row">A row to retrieve.</param>
        /// <param name="column">A column to retrieve.</param>
        /// <param name="utmZone">A utm zone to retrieve.</param>
        /// <param name="zoom">A zoom level to retrieve.</param>
        /// <param name="layer">A layer to retrieve.</param>
        /// <returns>
        /// The get UTM tile.
        /// </returns>
        private TileData GetUTMTile(int row, int column, int utmZone, int zoom, int layer)
        {
            int utmMultiplier = GetUTMMultiplier(zoom);

            // A row's southern edge is row times the side, so the top-left corner sits one side
            // higher, at (row + 1) times the side.
            UTMLocation topLeftUTM = new UTMLocation { Easting = column * utmMultiplier, Northing = (row * utmMultiplier) + utmMultiplier, UTMZoneLetter = "unknown", UTMZoneNumber = utmZone };
            var topLeftLatLong = topLeftUTM.UTMToLatLong();

            // The bottom-right corner is (column + 1) sides east and row sides north. These
            // lat/long values are replaced by the warper's out parameters whenever a warp runs.
            UTMLocation bottomRightUTM = new UTMLocation { Easting = (column + 1) * utmMultiplier, Northing = ((row - 1) * utmMultiplier) + utmMultiplier, UTMZoneLetter = "unknown", UTMZoneNumber = utmZone };
            var bottomRightLatLong = bottomRightUTM.UTMToLatLong();
            // The image name includes the layer but the warp-bounds name does not, so all layers
            // of one tile position share saved bounds.
            string cacheImageName = "TerraServer_Row" + row + "_Col" + column + "_Zoom" + zoom + "_UTM" + utmZone + "_Layer" + layer + ".jpg";
            string cacheWarpImageName = "TerraServer_Row" + row + "_Col" + column + "_Zoom" + zoom + "_UTM" + utmZone + ".jpg";
            
            // A cached image means no download is needed; only its lat/long bounds still have to
            // be found.
            string filename = DepictionAccess.RetrieveCachedTile(cacheImageName);

            const int radius = 1;

            if (filename != null)
            {
                // Bounds saved from an earlier download are used when present.
                BoundingBox cachedBounds = DepictionAccess.RetrieveCachedWarp(cacheWarpImageName);

                if (cachedBounds == null)
                {
                    // Without saved bounds, a blank 200 by 200 bitmap is warped only to get the
                    // corner coordinates through the out parameters; the warped bitmap itself is
                    // discarded.
                    using (Bitmap blankTile = new Bitmap(200, 200))
                    using (Bitmap warped = DepictionAccess.ImageWarper.WarpImage(blankTile, topLeftLatLong.ConvertToUTM(), GetMetersPerPixelAtZoomLevel(zoom), GetMetersPerPixelAtZoomLevel(zoom), out topLeftLatLong, out bottomRightLatLong, radius))
                    {
                        return new TileData(
                            zoom.ToString(), cacheImageName, filename, topLeftLatLong, bottomRightLatLong);
                    }
                }
                return new TileData(zoom.ToString(), cacheImageName, filename, cachedBounds.TopLeft, cachedBounds.BottomRight);
            }
            // On a cache miss the tile is downloaded, with numbers formatted in the invariant
            // culture: layer goes in T, zoom in S, column in X, row in Y and zone in Z. The image
            // is then warped from its top-left UTM corner at the zoom's meters per pixel.
            using (var downloaded = DownloadImage(string.Format(CultureInfo.InvariantCulture, @"http://terraserver-usa.com/tile.ashx?T={4}&S={0}&X={1}&Y={2}&Z={3}", zoom, column, row, utmZone, layer)))
            using (Bitmap warped = DepictionAccess.ImageWarper.WarpImage(downloaded, topLeftLatLong.ConvertToUTM(), GetMetersPerPixelAtZoomLevel(zoom), GetMetersPerPixelAtZoomLevel(zoom), out topLeftLatLong, out bottomRightLatLong, radius))
            {
                // Bounds are saved through CacheWarp only when the tile cache holds none for
                // this tile position.
                if (DepictionAccess.RetrieveCachedWarp(cacheWarpImageName) == null)
                {
                    DepictionAccess.CacheWarp(cacheWarpImageName, topLeftLatLong, bottomRightLatLong);
                }
                // The warped bitmap, not the raw download, is what gets cached under
                // cacheImageName, and the path CacheTile returns becomes the tile's file.
                return new TileData(
                    zoom.ToString(), cacheImageName, DepictionAccess.CacheTile(warped, cacheImageName), topLeftLatLong, bottomRightLatLong);
            }
        }

        /// <summary>
        /// Returns a bitmap for the given url.
        /// </summary>
        /// <param name="url">URL of image to retrieve.</param>
        /// <returns>
        /// Bitmap of download image.
        /// </returns>
        private Bitmap DownloadImage(string url)
        {
            // The result is always 200 by 200 whatever size was downloaded; the caller owns it and
            // disposes it.
            Bitmap output = new Bitmap(200, 200); // The output bitmap
            Rectangle bounds = new Rectangle(0, 0, 200, 200); // The bounds of the images

            WebClient webClient = new WebClient();
            // Network and HTTP errors propagate out of this method and reach the catch in
            // GetTiles.
            byte[] imageBytes = webClient.DownloadData(url);

            using (MemoryStream imageStream = new MemoryStream(imageBytes))
            {
                Image downloadedImage = Image.FromStream(imageStream, true, true);

                // Using the same rectangle as source and destination copies the top-left 200 by
                // 200 pixels one to one. A larger image is cropped, and a smaller one leaves the
                // rest of the bitmap transparent.
                using (Graphics g = Graphics.FromImage(output))
                {
                    // Draw the downloaded image into the output image
                    g.DrawImage(downloadedImage, bounds, bounds, GraphicsUnit.Pixel);
                }
            }

            return output;
        }

        /// <summary>
        /// Determines the ideal terraserver zoom level from the given boundaries.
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
        /// <returns>
        /// An int zoom level.
        /// </returns>
        private static int GetZoomLevel(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
        {
            // Only the top edge's metric length is measured; the box's height plays no part in the
            // choice.
            double width = boundingBox.TopLeft.DistanceTo(boundingBox.TopRight, MeasurementSystemAndScale.Metric);

            // Searches from the coarsest zoom, 19, toward finer ones and keeps the first whose
            // tile count across the width exceeds minTilesAcross. For a 10,000 m width and 6
            // tiles: zoom 14 tiles are 3200 m (3.1 across) and zoom 13 tiles are 1600 m (6.25
            // across), so 13 is returned.
            int zoom = 19;
            for (; zoom > maxZoomLevel; zoom--)
            {
                // Holds a whole tile's side in meters (meters per pixel times 200), not a
                // per-pixel value.
                double metersPerTile = GetMetersPerPixelAtZoomLevel(zoom) * pixelsPerTile;

                // Below zoom 8 the side is 0, so any nonzero width gives an infinite count and the
                // loop stops at zoom 7.
                if (width / metersPerTile > minTilesAcross)
                {
                    break;
                }
            }

            // If no zoom qualifies, the loop ends at maxZoomLevel itself, the finest zoom allowed.
            return zoom;
        }

        /// <summary>
        /// Represents a layer identifier and the highest supported resolution.
        /// </summary>
        protected struct LayerAndMaxResolution
        {
            #region Properties

            /// <summary>
            /// Gets or sets the identifier for the imagery layer.
            /// </summary>
            public int LayerID { get; set; }

            /// <summary>
            /// Gets or sets the max zoom level.
            /// </summary>
            public int MaxZoomLevel { get; set; }

            #endregion
        }

        /// <summary>
        /// Exception class for when zoom is invalid.
        /// </summary>
        protected class InvalidZoomException : Exception
        {
            #region Constructors and Destructors

            /// <summary>
            /// Initializes a new instance of the <see cref="InvalidZoomException"/> class.
            /// </summary>
            public InvalidZoomException()
            {
            }

            #endregion
        }

        #region TileReceived Event

        /// <summary>
        /// TileReceived method is called every time a new tile is received
        /// to notify caller of the tile.
        /// </summary>
        public event Action<TileData> TileReceived;

        #endregion
    }
}
