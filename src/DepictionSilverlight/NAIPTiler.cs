/*
 * Fetches map imagery as 256-pixel tiles over a spherical Mercator grid. GetTiles picks a zoom,
 * turns the box corners into a row and column range, and orders the tiles nearest the centre
 * first. It then requests each tile's bounds from the image retriever. Replies arrive through the
 * subscribed handler, which crops each image to the box the reply covers, at that box's image
 * size, and raises TileReceived tagged with the zoom whose tiles are as wide as that box.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using DepictionSilverlight.Services;
using DepictionSilverlight.Data;

namespace DepictionSilverlight
{
    public class NAIPTiler : ITiler
    {
        private const string webServiceURL = "http://gdw.apfo.usda.gov/servlet/com.esri.esrimap.Esrimap?ServiceName=NAIP_Viewer";
        /// <summary>
        /// EARTHCIRCUM is 2π·EARTHRADIUS and EARTHHALFCIRC is π·EARTHRADIUS. They are the extent of
        /// the projected world that the row and column maths splits into 2^zoom tiles.
        /// </summary>
        protected const double EARTHCIRCUM = 40075016.68557849;
        protected const double EARTHHALFCIRC = 20037508.342789244;
        protected const double EARTHRADIUS = 6378137.0;
        private readonly ArcImsImageRetriever arcImsImageRetriever = new ArcImsImageRetriever();

        #region Constructors

        public NAIPTiler()
        {
            // Without this subscription, retrieved images would never reach TileReceived.
            arcImsImageRetriever.ImageReceivedEvent += arcImsImageRetriever_ImageReceivedEvent;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Return the minimum zoom level
        /// </summary>
        protected int GetZoomLevel(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
        {
            // Returns the first zoom at which the box's longitude span covers more than
            // minTilesAcross tiles. For example, a span of 10° with minTilesAcross=2 gives 1.78
            // tiles at zoom 6 and 3.56 at zoom 7, so the result is 7. If no zoom qualifies it
            // returns maxZoomLevel, and if maxZoomLevel≤1 it returns 1.
            int zoom = 1;
            for (; zoom < maxZoomLevel; zoom++)
            {
                double width = Math.Abs(boundingBox.Left - boundingBox.Right) * (1 << zoom) / 360;
                if (width > minTilesAcross)
                {
                    break;
                }
            }

            return zoom;
        }

        protected static double RadToDeg(double d)
        {
            return d * 180.0 / Math.PI;
        }

        protected static double DegToRad(double d)
        {
            return d * Math.PI / 180.0;
        }

        // return the column in which the longitude lies at a given zoom-level
        protected int LongitudeToColAtZoom(LatitudeLongitude latLong, int zoom)
        {
            double tileCircum = EARTHCIRCUM / (1 << zoom);
            var projectedX = EARTHRADIUS * DegToRad(latLong.Longitude);
            // Shifting by half the circumference makes -180° column 0. At zoom 1, longitude 0
            // falls at 20037508/20037508, which is column 1.
            int col = (int)((EARTHHALFCIRC + projectedX) / tileCircum);
            return col;
        }

        // return the row in which the latitude lies at a given zoom-level
        protected int LatitudeToRowAtZoom(LatitudeLongitude latLong, int zoom)
        {
            /*
             y = Re * ln( tan(lat) + sec(lat) )
             where Re is the radius of earth, tan is tangent of lattitude, sec is secant of lat
             */
            double lat = DegToRad(latLong.Latitude);
            double tileCircum = EARTHCIRCUM / (1 << zoom);
            double secantPart = Math.Log(Math.Tan(lat) + (1 / Math.Cos(lat)));
            double projectedY = EARTHRADIUS * secantPart;
            // Rows count down from the top edge, so a more northern latitude gives a smaller row.
            // The equator is row 1 at zoom 1.
            int row = (int)((EARTHHALFCIRC - projectedY) / tileCircum);
            return row;
        }

        protected double TileColToTopLeftLong(int col, int zoomLevel)
        {
            double tileCircum = EARTHCIRCUM / (1 << zoomLevel);
            double projectedX = ((tileCircum * col) - EARTHHALFCIRC);
            double longInRad = projectedX / EARTHRADIUS;
            return RadToDeg(longInRad);
        }

        protected double TileRowToTopLeftLat(int row, int zoom)
        {
            double tileCircum = EARTHCIRCUM / (1 << zoom);
            double projectedY = EARTHHALFCIRC - (row * tileCircum);
            // atan(sinh(y/R)) inverts the Mercator formula used in LatitudeToRowAtZoom.
            double latInRad = Math.Atan(Math.Sinh(projectedY / EARTHRADIUS));
            double latInDegrees = RadToDeg(latInRad);
            return latInDegrees;
        }

        // Get a tile
        protected void GetTile(int row, int column, int zoom)
        {
            LatitudeLongitude topLeft = new LatitudeLongitude(TileRowToTopLeftLat(row, zoom),
                                                              TileColToTopLeftLong(column, zoom));
            // The next row and column's top-left corner is this tile's bottom-right corner, so
            // neighbouring tiles share edges exactly.
            LatitudeLongitude bottomRight = new LatitudeLongitude(TileRowToTopLeftLat(row + 1, zoom),
                                                                  TileColToTopLeftLong(column + 1, zoom));
            BoundingBox boundingBox = new BoundingBox(topLeft, bottomRight) {MapImageSize = new Size(PixelsPerTile, PixelsPerTile)};

            GetNAIPImage(boundingBox);
        }

        protected double PixelsPerTile
        {
            get { return 256; }
        }
        
        #endregion

        /// <summary>
        /// These lists are passed unchanged to the retriever on every request.
        /// </summary>
        private static readonly List<string> visibleLayers = new List<string> {
            "UTM10NAIP4MNC", "UTM11NAIP4MNC", "UTM12NAIP4MNC", "UTM13NAIP4MCIR", "UTM13NAIP4MNC", "UTM14NAIP4MCIR", "UTM14NAIP4MNC",
            "UTM15NAIP4MCIR", "UTM15NAIP4MNC", "UTM16NAIP4MNC", "UTM17NAIP4MNC", "UTM18NAIP4MNC", "UTM19NAIP4MNC", "UTM10NAIP1MNC",
            "UTM10NAIP2MNC", "UTM11NAIP1MNC", "UTM11NAIP2MNC", "UTM12NAIP1MNC", "UTM12NAIP2MNC", "UTM13NAIP1MNC", "UTM13NAIP2MCIR",
            "UTM13NAIP2MNC", "UTM14NAIP1MNC", "UTM14NAIP2MCIR", "UTM14NAIP2MNC", "UTM15NAIP1MNC", "UTM15NAIP2MCIR", "UTM15NAIP2MNC",
            "UTM16NAIP1MNC", "UTM16NAIP2MNC", "UTM17NAIP1MNC", "UTM17NAIP2MNC", "UTM18NAIP1MNC", "UTM18NAIP2MNC", "UTM19NAIP1MNC"};
        private static readonly List<string> hiddenLayers = new List<string> { "county_usda_admin" };

        private bool cancelled;
        private int zoomLevel;

        public void GetNAIPImage(BoundingBox boundingBox)
        {
            arcImsImageRetriever.GetTile(webServiceURL, boundingBox, visibleLayers, hiddenLayers);
        }     

        // Called after NAIP image is turned into bitmap
        void arcImsImageRetriever_ImageReceivedEvent(BitmapImage image, BoundingBox resultingBox)
        {
            
            ImageElementInfo iei = new ImageElementInfo("NAIP", "Imagery (NAIP)");
            iei.SetMap(resultingBox.TopLeft, resultingBox.BottomRight, image);
            // Crops the returned image to the box it covers at its MapImageSize, which is 256×256
            // for tiles from GetTile.
            iei.Crop(resultingBox, resultingBox.MapImageSize.Width, resultingBox.MapImageSize.Height);

            // A tile at zoom z spans 360/2^z degrees of longitude, so the reply's own box gives its
            // zoom even when a later GetTiles has asked for another.
            int tileZoom = (int)Math.Round(Math.Log(360 / (resultingBox.Right - resultingBox.Left), 2));
            TileData tileData = new TileData(tileZoom.ToString(), iei.Map, iei.TopLeft, iei.BottomRight);

            if (TileReceived != null)
                TileReceived(tileData);
        }

        #region Public methods

        public void GetTiles(BoundingBox boundingBox, int minTilesAcross, int maxZoomLevel)
        {
            // Clearing the flag lets a new request run after an earlier one was stopped.
            cancelled = false;
            zoomLevel = GetZoomLevel(boundingBox, minTilesAcross, maxZoomLevel);
            // Rows grow southward, so the top row comes from the north-east corner and the bottom
            // row from the south-west corner, giving topRow ≤ bottomRow.
            int topRow = LatitudeToRowAtZoom(boundingBox.TopRight, zoomLevel);
            int leftCol = LongitudeToColAtZoom(boundingBox.BottomLeft, zoomLevel);
            int rightCol = LongitudeToColAtZoom(boundingBox.TopRight, zoomLevel);
            int bottomRow = LatitudeToRowAtZoom(boundingBox.BottomLeft, zoomLevel);

            IEnumerable<Point> mapPoints = TilesToGet(rightCol, leftCol, bottomRow, topRow);
            
            foreach (var point in mapPoints)
            {
                GetTile((int)point.Y, (int)point.X, zoomLevel);

                // The flag is checked only after each request is sent, so at least one tile is
                // requested.
                if (cancelled)
                    break;
            }
        }

        private IEnumerable<Point> TilesToGet(int lastCol, int col, int lastRow, int row)
        {
            var orderedPairs = new List<KeyValuePair<int, Point>>();
            // Integer division picks the upper-left middle on even spans. For example, rows 3..6
            // and columns 10..12 give a middle of row 4, column 11.
            var middleRow = row + ((lastRow - row) / 2);
            var middleCol = col + ((lastCol - col) / 2);
            for (var tileRow = row; tileRow <= lastRow; tileRow++)
            {
                for (var tileCol = col; tileCol <= lastCol; tileCol++)
                {
                    // Squared distance gives the same order as true distance and avoids a square
                    // root.
                    var distanceFromCenter = (tileRow - middleRow) * (tileRow - middleRow) +
                                             (tileCol - middleCol) * (tileCol - middleCol);
                    orderedPairs.Add(new KeyValuePair<int, Point>(distanceFromCenter, new Point(tileCol, tileRow)));
                }
            }
            // Ties in distance are broken by column, then row, so the order is deterministic. The
            // query runs when GetTiles enumerates it.
            var mapPoints = from pair in orderedPairs
                 orderby pair.Key, pair.Value.X, pair.Value.Y
                 select pair.Value;
            return mapPoints;
        }

        public event Action<TileData> TileReceived;

        #endregion
    }
}
