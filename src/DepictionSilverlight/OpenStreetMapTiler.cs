/*
 * Chooses a tile zoom for a bounding box, works out the range of OpenStreetMap tile rows and
 * columns that covers it, and hands each tile to TileReceived subscribers as a TileData with its
 * image and corner coordinates. GetTiles drives the flow: GetZoomLevel picks the zoom, the
 * latitude and longitude conversions give the tile range, TilesToGet orders that range from the
 * centre outward, and the inverse conversions give each tile's edges. The class keeps no state
 * besides the event, so handlers must be attached before GetTiles is called.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Media.Imaging;
using DepictionSilverlight.Data;

namespace DepictionSilverlight
{
    public class OpenStreetMapTiler : ITiler
    {
        /// <summary>
        /// A tile's position in the tile array
        /// </summary>
        private struct TileXY
        {
            public int Column { get; set; }
            public int Row { get; set; }
        }

        /// <summary>
        /// Converts a latitude/longitude into the column index of its OpenStreetMap tile at the given zoom
        /// </summary>
        /// <param name="latLong">The location</param>
        /// <param name="zoom">The zoom level</param>
        /// <returns></returns>
        private static int LongitudeToColAtZoom(LatitudeLongitude latLong, int zoom)
        {
            // Longitude maps linearly onto 2^zoom equal columns starting at -180; for example,
            // longitude 0 at zoom 1 gives 180/360*2 = 1, the second column.
            return (int)Math.Floor((latLong.Longitude + 180) / 360 * Math.Pow(2, zoom));
        }

        /// <summary>
        /// Converts a latitude/longitude into the row index of its OpenStreetMap tile at the given zoom
        /// </summary>
        /// <param name="latLong">The location</param>
        /// <param name="zoom">The zoom level</param>
        /// <returns></returns>
        private static int LatitudeToRowAtZoom(LatitudeLongitude latLong, int zoom)
        {

            // ln(tan φ + sec φ) is the Web Mercator y, scaled so that row 0 is the northern edge
            // and rows grow southward; latitude 0 at zoom 1 gives (1 - 0)/2*2 = 1.
            return (int)Math.Floor((1 - Math.Log(Math.Tan(latLong.Latitude * Math.PI / 180) + 1 / Math.Cos(latLong.Latitude * Math.PI / 180)) / Math.PI) / 2 * Math.Pow(2.0, zoom));
        }

        /// <summary>
        /// Converts a column index at a given zoom into the longitude of the left edge of that column
        /// </summary>
        /// <param name="col"></param>
        /// <param name="zoomLevel"></param>
        /// <returns></returns>
        private static double TileColToTopLeftLong(int col, int zoomLevel)
        {
            // Inverse of the column formula: column 1 at zoom 1 gives 0.5*360 - 180 = 0 degrees.
            return col / Math.Pow(2, zoomLevel) * 360 - 180;
        }

        /// <summary>
        /// Converts a row index at a given zoom into the latitude of the top edge of that row
        /// </summary>
        /// <param name="row"></param>
        /// <param name="zoom"></param>
        /// <returns></returns>
        private static double TileRowToTopLeftLat(int row, int zoom)
        {
            // n is the Mercator y of the row's top edge, running from π at row 0 down to -π at row
            // 2^zoom.
            double n = Math.PI - 2 * Math.PI * row / Math.Pow(2, zoom);
            // 0.5*(e^n - e^-n) is sinh n, and atan(sinh n) turns Mercator y back into latitude;
            // row 0 gives about 85.05 degrees, the projection's northern limit.
            return 180 / Math.PI * Math.Atan(0.5 * (Math.Exp(n) - Math.Exp(-n)));
        }

        /// <summary>
        /// Generates a URL for the given tile
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="zoom"></param>
        /// <returns></returns>
        private static string GetTileUrl(int row, int column, int zoom)
        {
            // The path is zoom/column/row, so row, although passed first, ends up last;
            // InvariantCulture keeps the numbers as plain digits whatever the locale.
            return String.Format(CultureInfo.InvariantCulture,
                "http://b.tile.openstreetmap.org/{0}/{1}/{2}.png",
                zoom, column, row);
        }

        /// <summary>
        /// Gets the zoom level to use for the bounding box.
        /// This tiler picks the lowest zoom level at which the bounding box spans more than minTilesAcross tiles, up to maxZoomLevel.
        /// </summary>
        /// <param name="boundingBox"></param>
        /// <param name="minTilesAcross">The minumum number of tiles that are permissable as either dimension of the data</param>
        /// <returns></returns>
        private static int GetZoomLevel(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
        {
            // Starts at 1, so zoom 0 is never chosen; if maxZoomLevel is 1 or less the loop does
            // not run and 1 is returned.
            int zoomLevel = 1;

            // If no level below maxZoomLevel is wide enough, the loop ends with zoomLevel equal to
            // maxZoomLevel.
            for (; zoomLevel < maxZoomLevel; ++zoomLevel)
            {
                // converts degrees of longitude into tiles of longitude
                double tilesWide = Math.Abs(boundingBox.Left - boundingBox.Right) * (1 << zoomLevel) / 360.0;

                // The test is strictly greater: for a 10-degree-wide box and minTilesAcross 2,
                // zoom 6 gives 10*64/360 ≈ 1.78 and zoom 7 gives ≈ 3.56, so 7 is returned.
                if (tilesWide > minTilesAcross)
                {
                    break;
                }
            }

            return zoomLevel;
        }

        public void GetTiles(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
        {
            // Every tile below uses this one zoom, both for its indices and for its edge
            // coordinates.
            int zoomLevel = GetZoomLevel(boundingBox, minTilesAcross, maxZoomLevel);

            // find the corresponding OSM tile
            int topRow = LatitudeToRowAtZoom(boundingBox.TopRight, zoomLevel);
            // Rows count southward from the north and columns count eastward from -180, so
            // TopRight gives the top row and right column while BottomLeft gives the left column
            // and bottom row.
            int leftCol = LongitudeToColAtZoom(boundingBox.BottomLeft, zoomLevel);

            // calculate right and bottom tiles
            int rightCol = LongitudeToColAtZoom(boundingBox.TopRight, zoomLevel);
            int bottomRow = LatitudeToRowAtZoom(boundingBox.BottomLeft, zoomLevel);

            // Arguments follow TilesToGet's order: last column, first column, last row, first row.
            IEnumerable<TileXY> tileIndices = TilesToGet(rightCol, leftCol, bottomRow, topRow);

            // dimensions for tile
            double tileLonWidth = TileColToTopLeftLong(leftCol + 1, zoomLevel) - TileColToTopLeftLong(leftCol, zoomLevel);

            // Tiles arrive nearest the centre first, and the event is raised synchronously for
            // each one before GetTiles returns.
            foreach (TileXY tileIndex in tileIndices)
            {
                // Latitude height differs per row because Mercator rows shrink in latitude towards
                // the poles, so it is recomputed for each tile, while the longitude width,
                // 360/2^zoom, is the same for all.
                double tileLatHeight = TileRowToTopLeftLat(tileIndex.Row, zoomLevel) - TileRowToTopLeftLat(tileIndex.Row + 1, zoomLevel);

                // TileData receives the zoom as text, an image created from the tile URL, the
                // top-left corner, and a bottom-right corner equal to the top-left of the next row
                // and column.
                TileData tileData = new TileData(zoomLevel.ToString(),
                    new BitmapImage(new Uri(GetTileUrl(tileIndex.Row, tileIndex.Column, zoomLevel))),
                    new LatitudeLongitude(TileRowToTopLeftLat(tileIndex.Row, zoomLevel), TileColToTopLeftLong(tileIndex.Column, zoomLevel)),
                    new LatitudeLongitude(TileRowToTopLeftLat(tileIndex.Row, zoomLevel) - tileLatHeight, TileColToTopLeftLong(tileIndex.Column, zoomLevel) + tileLonWidth));

                // With no subscriber, each tile is still built and then dropped.
                if (TileReceived != null)
                    TileReceived (tileData);
            }
        }

        /// <summary>
        /// This event is the only way results leave the class.
        /// </summary>
        public event Action<TileData> TileReceived;

        private IEnumerable<TileXY> TilesToGet(int lastCol, int col, int lastRow, int row)
        {
            List<KeyValuePair<int, TileXY>> tilesAndDistances = new List<KeyValuePair<int, TileXY>>();

            // Integer division rounds the centre towards the first index: rows 3 to 6 give 3 + 3/2
            // = 4.
            int middleRow = row + (lastRow - row) / 2;
            int middleCol = col + (lastCol - col) / 2;

            for (int y = row; y <= lastRow; ++y)
            {
                for (int x = col; x <= lastCol; ++x)
                {
                    // Squared distance puts tiles in the same order as true distance without a
                    // square root; with the centre at row 4, column 11, the tile at row 6, column
                    // 12 scores 4 + 1 = 5.
                    int distFromCenter = (y - middleRow) * (y - middleRow) + (x - middleCol) * (x - middleCol);

                    TileXY index = new TileXY();
                    index.Column = x;
                    index.Row = y;

                    tilesAndDistances.Add(new KeyValuePair<int, TileXY>(distFromCenter, index));
                }
            }

            // pull out the tiles near the center first so that the map doesn't load from the outside in
            IEnumerable<TileXY> tileIndices = from pair in tilesAndDistances orderby pair.Key, pair.Value.Column, pair.Value.Row select pair.Value;

            // If lastRow < row or lastCol < col, the list is empty and nothing is yielded; the
            // query sorts only when enumerated, with column and then row breaking distance ties so
            // the order is fully fixed.
            return tileIndices;
        }
    }
}
