/*
 * The base of the tile services on a row/column grid: a subclass gives its tile size, the
 * conversions between latitude/longitude and rows/columns at a zoom, the choice of zoom and the
 * fetch of one tile. GetTiles picks the zoom for the box, takes the top row and right column from
 * the top-right corner and the left column and bottom row from the bottom-left one, and raises
 * TileReceived for each tile, those nearest the centre first, until Cancel is called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.Addin.Common.TileServices
{
    public abstract class TileService : ITileService
    {
        /// <summary>
        /// What GetTiles(boundingBox) asks for: more than 6 tiles across, no finer than zoom 17.
        /// </summary>
        private const int DefaultMinTilesAcross = 6;
        private const int DefaultMaxZoomLevel = 17;

        private bool cancelled;

        protected abstract double PixelsPerTile { get; }
        protected abstract int LongitudeToColAtZoom(LatitudeLongitude latLong, int zoom);
        protected abstract int LatitudeToRowAtZoom(LatitudeLongitude latLong, int zoom);
        protected abstract double TileColToTopLeftLong(int col, int zoomLevel);
        protected abstract double TileRowToTopLeftLat(int row, int zoom);
        protected abstract TileData GetTile(int row, int column, int zoom);
        protected abstract int GetZoomLevel(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel);

        public event Action<TileData> TileReceived;

        public bool IsCanceled
        {
            get { return cancelled; }
        }

        /// <summary>
        /// The size of the whole image the tiles of the last request make when stitched together.
        /// </summary>
        public Size TotalSize { get; private set; }

        public void GetTiles(BoundingBox boundingBox)
        {
            GetTiles(boundingBox, DefaultMinTilesAcross, DefaultMaxZoomLevel);
        }

        public void GetTiles(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
        {
            int zoom = GetZoomLevel(boundingBox, minTilesAcross, maxZoomLevel);
            int topRow = LatitudeToRowAtZoom(boundingBox.TopRight, zoom);
            int leftCol = LongitudeToColAtZoom(boundingBox.BottomLeft, zoom);
            int rightCol = LongitudeToColAtZoom(boundingBox.TopRight, zoom);
            int bottomRow = LatitudeToRowAtZoom(boundingBox.BottomLeft, zoom);

            TotalSize = new Size((int)((rightCol + 1 - leftCol) * PixelsPerTile), (int)((bottomRow + 1 - topRow) * PixelsPerTile));

            foreach (var tile in TilesFromCentre(topRow, bottomRow, leftCol, rightCol))
            {
                if (cancelled)
                    break;
                var tileData = GetTile(tile.Key, tile.Value, zoom);
                if (tileData != null && !cancelled && TileReceived != null)
                    TileReceived(tileData);
            }
            cancelled = false;
        }

        public void GetTilesAsync(BoundingBox boundingBox)
        {
            Task.Run(() => GetTiles(boundingBox));
        }

        public void GetTilesAsync(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
        {
            Task.Run(() => GetTiles(boundingBox, minTilesAcross, maxZoomLevel));
        }

        public void Cancel()
        {
            cancelled = true;
        }

        /// <summary>
        /// The (row, column) pairs of the range, nearest the centre first so that a map fills in from the middle.
        /// </summary>
        private static IEnumerable<KeyValuePair<int, int>> TilesFromCentre(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            int middleRow = firstRow + (lastRow - firstRow) / 2;
            int middleCol = firstCol + (lastCol - firstCol) / 2;
            var tiles = new List<KeyValuePair<int, int>>();
            for (int row = firstRow; row <= lastRow; row++)
                for (int col = firstCol; col <= lastCol; col++)
                    tiles.Add(new KeyValuePair<int, int>(row, col));
            return tiles.OrderBy(t => (t.Key - middleRow) * (t.Key - middleRow) + (t.Value - middleCol) * (t.Value - middleCol))
                        .ThenBy(t => t.Value).ThenBy(t => t.Key);
        }

        protected static double DegToRad(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        protected static double RadToDeg(double radians)
        {
            return radians * 180.0 / Math.PI;
        }
    }
}
