/*
 * Runs each tile service against a MapServer on loopback, reached by pointing the process-wide
 * default web proxy at it, with the program's paths, and so the tile cache, in a fresh TestFolder.
 * The constructor swaps the shared access instance and the proxy for each test, and Dispose
 * restores them. The CommonData collection keeps these tests from running alongside others that
 * change the same statics. Tiles collects what a service raises during one GetTiles call, and the
 * tests then check tile keys, corners, cached files and image sizes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using Depiction.Addin.Common.TileServices;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Stubs.MapServices;
using Xunit;

namespace Depiction.Tests
{
    /// <summary>
    /// Tile services against the map-services stand-in, used as the web proxy, with the tile cache
    /// in a test folder. (The gatherers hand their results to the host's element librarian, whose
    /// interface names WPF types that don't load under Mono, so they are not run here.)
    /// </summary>
    [Collection("CommonData")]
    public class TileServiceTests : IDisposable
    {
        /// <summary>
        /// The server is static, so one server is started for all tests of the class; it is built
        /// with port 0 and its Port is read afterwards for the proxy.
        /// </summary>
        private static readonly MapServer server = StartServer();
        private readonly TestFolder folder = new TestFolder();
        /// <summary>
        /// Captured before the constructor replaces the proxy, so Dispose can put it back.
        /// </summary>
        private readonly IWebProxy oldProxy = WebRequest.DefaultWebProxy;

        public TileServiceTests()
        {
            // The path service goes on the shared handle before the new access instance is made.
            // The OpenStreetMap test expects cached tiles under this folder's AppData TileCache.
            CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
            DepictionAccess.Instance = new DepictionAccessInternal();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + server.Port);
        }

        public void Dispose()
        {
            WebRequest.DefaultWebProxy = oldProxy;
            DepictionAccess.Instance = CommonData.depictionAccessInternalHandle;
            folder.Dispose();
        }

        private static MapServer StartServer()
        {
            var mapServer = new MapServer(0);
            mapServer.Start();
            return mapServer;
        }

        private static List<TileData> Tiles(ITileService service, BoundingBox box, int minTilesAcross, int maxZoomLevel)
        {
            var tiles = new List<TileData>();
            // The handler is added before the request, and the list is returned as soon as
            // GetTiles returns, so the tests count only tiles raised within that call.
            service.TileReceived += tiles.Add;
            service.GetTiles(box, minTilesAcross, maxZoomLevel);
            return tiles;
        }

        private static readonly BoundingBox Seattle = new BoundingBox(new LatitudeLongitude(47.62, -122.36), new LatitudeLongitude(47.58, -122.30));

        [Fact]
        public void OpenStreetMapTilesCoverTheBoxAndAreFetchedThroughTheStandInAndCached()
        {
            var tiles = Tiles(new OpenStreetMapTileService(), Seattle, 2, 17);

            // 0.06 degrees across needs zoom 14 (2.7 tiles) for more than 2 tiles: columns 2623-2625, rows 5721-5723, the centre first.
            Assert.Equal("OpenStreetMapTileService_5722_2624_14.jpg", tiles[0].TileKey);
            Assert.Equal(9, tiles.Count);
            Assert.Equal(new[] { 5721, 5722, 5723 }, tiles.Select(t => int.Parse(t.TileKey.Split('_')[1])).Distinct().OrderBy(r => r));
            var centre = tiles[0];
            // Column 2624 at zoom 14 starts at -180 + 2624 × 360 / 16384 = -122.34375.
            Assert.Equal(-122.34375, centre.TopLeft.Longitude, 5);
            // Each zoom-14 tile spans 360 / 2^14 ≈ 0.02197 degrees of longitude.
            Assert.Equal(360.0 / (1 << 14), centre.BottomRight.Longitude - centre.TopLeft.Longitude, 9);
            Assert.Equal(Path.Combine(folder.AppdataDirectoryPath, "TileCache", centre.TileKey), centre.CachedFilePath);
            using (var image = Image.FromFile(centre.CachedFilePath))
                Assert.Equal(new Size(256, 256), image.Size);

            // A second request is answered from the cache, even with the stand-in out of reach.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
            // The paths are compared in order, so the cached request must also give the same tiles
            // in the same order.
            Assert.Equal(tiles.Select(t => t.CachedFilePath), Tiles(new OpenStreetMapTileService(), Seattle, 2, 17).Select(t => t.CachedFilePath));
        }

        [Fact]
        public void NasaJplTilesFollowTheDegreeGrid()
        {
            // 2 degrees wide needs 0.5-degree tiles (zoom 11) for more than 2 across: columns 380-384, rows 83-85.
            var tiles = Tiles(new NASAJPLTileService(), new BoundingBox(new LatitudeLongitude(48.2, 10.1), new LatitudeLongitude(47.4, 12.1)), 2, 17);

            Assert.Equal(15, tiles.Count);
            // The centre tile comes first: row 84 and column 382 are the middle of rows 83-85 and
            // columns 380-384.
            Assert.Equal("NASAJPLTileService_84_382_11.jpg", tiles[0].TileKey);
            // Row 83 and column 380 give a top left of 90 - 83 × 0.5 = 48.5 and -180 + 380 × 0.5 =
            // 10. The bottom right is half a degree beyond each.
            var corner = tiles.Single(t => t.TileKey == "NASAJPLTileService_83_380_11.jpg");
            Assert.Equal(new LatitudeLongitude(48.5, 10), corner.TopLeft);
            Assert.Equal(new LatitudeLongitude(48, 10.5), corner.BottomRight);
            using (var image = Image.FromFile(corner.CachedFilePath))
                Assert.Equal(new Size(512, 512), image.Size);
        }

        [Fact]
        public void NaipImageComesFromTheMapServersSoapExportCroppedToTheBox()
        {
            var box = new BoundingBox(new LatitudeLongitude(47.62, -122.36), new LatitudeLongitude(47.58, -122.30)) { MapImageSize = new System.Windows.Size(300, 200) };

            // The requested MapImageSize decides the size of the returned bitmap, and the image
            // keeps the box's own corners.
            var image = new NAIPTileServiceV2().GetNAIPImage(box);

            Assert.Equal(new Size(300, 200), image.Map.Size);
            Assert.Equal(box.TopLeft, image.TopLeft);
            Assert.Equal(box.BottomRight, image.BottomRight);
        }

        [Fact]
        public void NaipV1TileComesFromTheArcImsImageServiceAtItsGivenEnvelope()
        {
            ((DepictionAccessInternal)DepictionAccess.Instance).ArcImsImageRetriever = new Depiction.MapService.Adapter.ArcImsImageRetriever();

            var tiles = Tiles(new NAIPTileService(), Seattle, 2, 17);

            Assert.Equal(9, tiles.Count);
            var tile = tiles[0];
            // This has the same row, column and zoom as the OpenStreetMap centre tile, under a
            // NAIP prefix, so both services cut Seattle on one grid.
            Assert.Equal("NAIP_5722_2624_14.jpg", tile.TileKey);
            Assert.Equal(-122.34375, tile.TopLeft.Longitude, 9);
            using (var image = Image.FromFile(tile.CachedFilePath))
                Assert.Equal(new Size(256, 256), image.Size);
        }

        [Fact]
        public void TerraServerTilesFollowTheUtmGridAndTheBoxNotTheTilersMaxZoom()
        {
            var service = new TerraServerSatelliteTileService();
            Assert.Equal(10, Seattle.TopLeft.ConvertToUTM().UTMZoneNumber);

            // With the cache holding the tiles and their warp bounds, nothing is downloaded or warped.
            int zoom = 13, side = 1600;
            var bottomLeft = Seattle.BottomLeft.ConvertToUTM();
            var topRight = Seattle.TopRight.ConvertToUTM();
            // The int cast floors these positive UTM metres into 1600 m cells, giving the row and
            // column ranges the service should pick at zoom 13.
            int firstRow = (int)(bottomLeft.Northing / side), lastRow = (int)(topRight.Northing / side);
            int firstCol = (int)(bottomLeft.Easting / side), lastCol = (int)(topRight.Easting / side);
            var expected = new List<string>();
            for (int row = firstRow; row <= lastRow; row++)
                for (int col = firstCol; col <= lastCol; col++)
                {
                    var key = string.Format("TerraServer_Row{0}_Col{1}_Zoom{2}_UTM10", row, col, zoom);
                    expected.Add(key + "_Layer4.jpg");
                    using (var bitmap = new Bitmap(200, 200))
                        DepictionAccess.CacheTile(bitmap, key + "_Layer4.jpg");
                    // These bounds put the row number in the top-left latitude, which the last
                    // assertion reads back. That proves the tiles' corners come from the cached
                    // warp and not from a new warp.
                    DepictionAccess.CacheWarp(key + ".jpg", new LatitudeLongitude(row, col), new LatitudeLongitude(row - 1, col + 1));
                }

            // 4.5 km wide and more than 2 tiles across: zoom 13 (1600 m tiles), though the tilers pass 17.
            var tiles = Tiles(service, Seattle, 2, 17);

            Assert.Equal(expected.OrderBy(k => k), tiles.Select(t => t.TileKey).OrderBy(k => k));
            // Every cached image is 200 pixels square, so the total is 200 times the number of
            // columns by 200 times the number of rows.
            Assert.Equal(new Size(200 * (lastCol + 1 - firstCol), 200 * (lastRow + 1 - firstRow)), service.TotalSize);
            Assert.All(tiles, t => Assert.Equal(t.TopLeft.Latitude, double.Parse(t.TileKey.Split('_')[1].Substring(3))));
        }

        [Fact]
        public void ACancelStopsOnlyTheRequestUnderWay()
        {
            ((DepictionAccessInternal)DepictionAccess.Instance).ImageWarper = new Depiction.DomainModel.Service.ImageWarper();
            foreach (var make in new Func<ITileService>[] { () => new OpenStreetMapTileService(), () => new TerraServerSatelliteTileService() })
            {
                var service = make();
                // Cancelling from the first tile's handler must leave that request with exactly
                // one tile.
                Action<TileData> cancel = tile => service.Cancel();
                service.TileReceived += cancel;
                Assert.Single(Tiles(service, Seattle, 2, 17));
                service.TileReceived -= cancel;

                // The next request on the same service brings every tile, as a new service does.
                Assert.Equal(Tiles(make(), Seattle, 2, 17).Count, Tiles(service, Seattle, 2, 17).Count);
            }
        }
    }
}
