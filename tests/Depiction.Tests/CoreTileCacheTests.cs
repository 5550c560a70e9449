/*
 * Checks that DepictionAccessInternal saves a tile's two warp corners as "<tile>.wrp" under
 * TileCache in the application data folder, reads them back as the same BoundingBox, and returns
 * null for a tile it never cached. The shared path service is pointed at a TestFolder first, so
 * the file lands inside it.
 */
using System.IO;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.Core;
using Xunit;

namespace Depiction.Tests
{
    [Collection("CommonData")]
    public class CoreTileCacheTests
    {
        [Fact]
        public void WarpCornersAreReadBackFromTheTileCacheFolder()
        {
            using (var folder = new TestFolder())
            {
                CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                var cache = new DepictionAccessInternal();

                cache.CacheWarp("tile_3_4", new LatitudeLongitude(47.7, -122.4), new LatitudeLongitude(47.5, -122.2));

                Assert.True(File.Exists(Path.Combine(Path.Combine(folder.AppdataDirectoryPath, "TileCache"), "tile_3_4.wrp")));
                var box = cache.RetrieveCachedWarp("tile_3_4");
                Assert.Equal(new BoundingBox(new LatitudeLongitude(47.7, -122.4), new LatitudeLongitude(47.5, -122.2)), box);
                // A tile with no cached file gives null, not an exception.
                Assert.Null(cache.RetrieveCachedWarp("other_tile"));
            }
        }
    }
}
