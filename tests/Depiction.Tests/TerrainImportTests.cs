/*
 * Writes terrain files in several formats straight to disk and reads each back with
 * CoverageDataToTerrainDataConverter.ReadTerrain. The GeoTIFFs are written through LibTiff; the
 * Arc/Info grid is raw bytes and the USGS DEM is text. Each read is checked for grid size, cell
 * values, no-data cells, unit conversion and placement. Where a file gives an outer corner, as the
 * GeoTIFF tie point and the Arc/Info bounds do, the expected positions are cell centres, half a
 * cell in. One test serves a file over a loopback server to the WMS coverage provider, and the
 * region given to ReadTerrain places a grid that carries no placement of its own.
 */
using System;
using System.IO;
using System.Linq;
using BitMiracle.LibTiff.Classic;
using Depiction.API.ExtensionMethods;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.DomainModel.Data.Converters;
using Depiction.MapService.Data;
using Xunit;

namespace Depiction.Tests
{
    [Collection("CommonData")]
    public class TerrainImportTests
    {
        /// <summary>
        /// A one-band float GeoTIFF of the heights (row 0 at the top), placed when tiePoint is given (cells step apart, in
        /// the projected system of EPSG code epsg when given), in tiles of tile by tile cells when tile is given.
        /// </summary>
        private static void WriteGrid(string file, float[,] heights, double[] tiePoint, int tile = 0, double step = 0.01, short epsg = 0)
        {
            // The GeoTIFF tags are registered with LibTiff before any of them is set on the file.
            CoverageDataToTerrainDataConverter.RegisterGeoTiffTags();
            int rows = heights.GetLength(0), cols = heights.GetLength(1);
            using (Tiff tiff = Tiff.Open(file, "w"))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, cols);
                tiff.SetField(TiffTag.IMAGELENGTH, rows);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 32);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.SAMPLEFORMAT, SampleFormat.IEEEFP);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                // Without tiles the whole image is one strip, written a scanline at a time; with
                // tiles, both sides of a tile are tile cells long.
                tiff.SetField(tile > 0 ? TiffTag.TILEWIDTH : TiffTag.ROWSPERSTRIP, tile > 0 ? tile : rows);
                if (tile > 0)
                    tiff.SetField(TiffTag.TILELENGTH, tile);
                // The geokey directory is written only when an EPSG code is given; without it, the
                // tests' tie points are read as longitude and latitude.
                if (epsg != 0)
                    tiff.SetField(TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG, 8, new short[] { 1, 1, 0, 1, 3072, 0, 1, epsg });
                if (tiePoint != null)
                {
                    // The pixel scale gives step units per cell in x and y. The tie point maps
                    // raster (0, 0, 0) to the model point in its last three values. The no-data
                    // marker is written only for grids that are placed.
                    tiff.SetField(TiffTag.GEOTIFF_MODELPIXELSCALETAG, 3, new[] { step, step, 0 });
                    tiff.SetField(TiffTag.GEOTIFF_MODELTIEPOINTTAG, 6, tiePoint);
                    tiff.SetField(TiffTag.GDAL_NODATA, "-9999");
                }
                // A scanline is one row of all columns. A tile is tile by tile cells, so the last
                // tile in a row or column can hang past the image, and its unused cells stay zero
                // in the block.
                int width = tile > 0 ? tile : cols, height = tile > 0 ? tile : 1;
                for (int y = 0; y < rows; y += height)
                    for (int x = 0; x < cols; x += width)
                    {
                        var block = new byte[width * height * 4];
                        for (int row = y; row < Math.Min(rows, y + height); row++)
                            for (int col = x; col < Math.Min(cols, x + width); col++)
                                Buffer.BlockCopy(BitConverter.GetBytes(heights[row, col]), 0, block, ((row - y) * width + col - x) * 4, 4);
                        if (tile > 0)
                            tiff.WriteTile(block, x, y, 0, 0);
                        else
                            tiff.WriteScanline(block, y);
                    }
            }
        }

        [Fact]
        public void GeoTiffInFeetBecomesATerrainLayerInMetresPlacedByItsTiePoint()
        {
            using (var folder = new TestFolder())
            {
                string file = Path.Combine(folder.Root, "dem.tif");
                // The -9999 corner cell matches the file's no-data marker, and the tie point puts
                // the grid's outer corner at 10 E, 50 N.
                WriteGrid(file, new float[,] { { -9999, 10, 20 }, { 30, 40, 123.5f } }, new[] { 0, 0, 0, 10.0, 50.0, 0 });

                var terrain = CoverageDataToTerrainDataConverter.ReadTerrain(file, "ft", null);

                Assert.Equal(3, terrain.GetGridWidthInPixels());
                Assert.Equal(2, terrain.GetGridHeightInPixels());
                // Feet are converted to metres: 123.5 ft is about 37.643 m.
                Assert.Equal(123.5 * 0.3048, terrain.GetValueAtGridCoordinate(2, 1), 3);
                Assert.Equal(CoverageDataToTerrainDataConverter.NoData, terrain.GetValueAtGridCoordinate(0, 0));
                // 10.016 lies 1.6 cells east of the outer corner and 49.986 lies 1.4 cells south
                // of it, both within cell 1. The top-left position is that first cell's centre,
                // half a step (0.005) in.
                Assert.Equal(1, terrain.GetColumn(10.016));
                Assert.Equal(1, terrain.GetRow(49.986));
                Assert.Equal(49.995, terrain.GetTopLeftPosition().Latitude, 6);
                Assert.Equal(10.005, terrain.GetTopLeftPosition().Longitude, 6);
            }
        }

        [Fact]
        public void ATiledGeoTiffIsReadTileByTile()
        {
            using (var folder = new TestFolder())
            {
                string file = Path.Combine(folder.Root, "tiled.tif");
                // Each height encodes its own place as 100 * row + col, so a value read from the
                // wrong tile or offset would show: (3, 2) must be 203.
                var heights = new float[18, 20];
                for (int row = 0; row < 18; row++)
                    for (int col = 0; col < 20; col++)
                        heights[row, col] = 100 * row + col;
                // Tiles of 16 give a 2 by 2 layout for 20 columns and 18 rows, with the right and
                // bottom tiles only partly used.
                WriteGrid(file, heights, new[] { 0, 0, 0, 10.0, 50.0, 0 }, 16);

                var terrain = CoverageDataToTerrainDataConverter.ReadTerrain(file, "m", null);

                Assert.Equal(20, terrain.GetGridWidthInPixels());
                Assert.Equal(18, terrain.GetGridHeightInPixels());
                Assert.Equal(203f, terrain.GetValueAtGridCoordinate(3, 2));
                // Column 19, row 17 is in the bottom-right tile, the least filled one, and its
                // height is 1719. The last cell's centre sits 19 steps east of the first one's, at
                // 10.195.
                Assert.Equal(1719f, terrain.GetValueAtGridCoordinate(19, 17));
                Assert.Equal(10.005 + 19 * 0.01, terrain.GetBottomRightPosition().Longitude, 6);
            }
        }

        [Fact]
        public void AUtmGeoTiffIsPlacedInItsZoneEvenInTheSouth()
        {
            using (var folder = new TestFolder())
            {
                string file = Path.Combine(folder.Root, "sydney.tif");
                // The corner is written as a UTM easting and northing, with 30-unit cells and an
                // EPSG code. ReadTerrain must project it back to within 0.001 degrees; the
                // half-cell shift of 15 metres to the first centre stays inside that tolerance.
                var corner = new LatitudeLongitude(-33.86, 151.21).ConvertToUTM();
                WriteGrid(file, new float[,] { { 1, 2, 3 }, { 4, 5, 6 }, { 7, 8, 9 } }, new[] { 0, 0, 0, corner.Easting, corner.Northing, 0 }, 0, 30, 32756);

                var terrain = CoverageDataToTerrainDataConverter.ReadTerrain(file, "m", null);

                Assert.Equal(-33.86, terrain.GetTopLeftPosition().Latitude, 3);
                Assert.Equal(151.21, terrain.GetTopLeftPosition().Longitude, 3);
                Assert.Equal(5f, terrain.GetValueAtGridCoordinate(1, 1));
            }
        }

        [Fact]
        public void AGridWrittenForTheStoryFileReadsBackCellForCellInPlace()
        {
            using (var folder = new TestFolder())
            {
                string file = Path.Combine(folder.Root, "element.terrain.tif");
                var grid = TerrainGrids.Grid(new float[,] { { CoverageDataToTerrainDataConverter.NoData, 10 }, { 20, 812.25f }, { 0, -3.5f } });

                // A grid written for the story file carries its own placement and no-data value,
                // so it is read back with no region. Its corner positions come back to nine
                // decimals as the cells' own positions, not shifted by half a cell.
                CoverageDataToTerrainDataConverter.WriteGeoTiff(grid, file);
                var terrain = CoverageDataToTerrainDataConverter.ReadTerrain(file, "m", null);

                Assert.Equal(2, terrain.GetGridWidthInPixels());
                Assert.Equal(3, terrain.GetGridHeightInPixels());
                Assert.Equal(812.25f, terrain.GetValueAtGridCoordinate(1, 1));
                Assert.Equal(CoverageDataToTerrainDataConverter.NoData, terrain.GetValueAtGridCoordinate(0, 0));
                Assert.Equal(TerrainGrids.Top, terrain.GetTopLeftPosition().Latitude, 9);
                Assert.Equal(TerrainGrids.Left, terrain.GetTopLeftPosition().Longitude, 9);
                Assert.Equal(TerrainGrids.Lat(2), terrain.GetBottomRightPosition().Latitude, 9);
                Assert.Equal(TerrainGrids.Lon(1), terrain.GetBottomRightPosition().Longitude, 9);
            }
        }

        [Fact]
        public void WmsCoverageWithoutPlacementIsSpreadOverTheRegion()
        {
            using (var folder = new TestFolder())
            {
                CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                string grid = Path.Combine(folder.Root, "served.tif");
                // The served grid has no tie point, no scale and no no-data marker, so nothing in
                // the file places it.
                WriteGrid(grid, new float[,] { { 1, 2 }, { 3, 4 } }, null);
                string query = null;
                // The handler records each request's query string and answers with the grid file's
                // bytes as image/tiff.
                using (var server = new LoopbackServer((request, response) =>
                {
                    query = request.Url.Query;
                    response.ContentType = "image/tiff";
                    return File.ReadAllBytes(grid);
                }))
                {
                    var region = new BoundingBox(new LatitudeLongitude(51, 10), new LatitudeLongitude(50, 11));
                    var provider = new CoverageDataProvider(region, server.Address, "dem", "image/geotiff", "GetMap", "");

                    // GetData's result is used as the path of the fetched file, and the region
                    // passed to ReadTerrain places the grid.
                    var terrain = CoverageDataToTerrainDataConverter.ReadTerrain((string)provider.GetData(null), "m", region);

                    Assert.Contains("REQUEST=GetMap", query);
                    // The bounding box goes out as west, south, east, north: 10, 50, 11, 51.
                    Assert.Contains("BBOX=10,50,11,51", query);
                    Assert.Equal(4f, terrain.GetValueAtGridCoordinate(1, 1));
                    // Two cells across one degree are 0.5 degrees each. The first centre is
                    // therefore 51 - 0.25 = 50.75 north, and the last centre is 11 - 0.25 = 10.75
                    // east.
                    Assert.Equal(50.75, terrain.GetTopLeftPosition().Latitude, 6);
                    Assert.Equal(10.75, terrain.GetBottomRightPosition().Longitude, 6);
                }
            }
        }

        /// <summary>The values big-endian, one after another; byte arrays as they are.</summary>
        private static byte[] Msb(params object[] values)
        {
            // Each value's BitConverter bytes are reversed, which gives big-endian on a
            // little-endian machine. Anything that is not a byte array, double, float or short is
            // cast to int, so values of other types throw.
            return values.SelectMany(v => v as byte[] ?? Enumerable.Reverse(v is double ? BitConverter.GetBytes((double)v) : v is float ? BitConverter.GetBytes((float)v)
                : v is short ? BitConverter.GetBytes((short)v) : BitConverter.GetBytes((int)v)).ToArray()).ToArray();
        }

        /// <summary>An Arc/Info binary grid of 3 by 2 cells 0.01 degrees apart from 10 E, 50 N, held in one 4 by 2 tile.</summary>
        private static string WriteArcInfoGrid(string folder, int cellType, byte[] tile)
        {
            // The bounds file lists 10.0, 49.98, 10.03, 50.0, the 3 by 2 cell extent. The index
            // and the tile file both record the tile's length halved, and the tile bytes follow as
            // given.
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "hdr.adf"), Msb(new byte[16], cellType, 0, new byte[232], 0.01, 0.01, 0.0, 0.0, 1, 1, 4, 1, 2));
            File.WriteAllBytes(Path.Combine(folder, "dblbnd.adf"), Msb(10.0, 49.98, 10.03, 50.0));
            File.WriteAllBytes(Path.Combine(folder, "w001001x.adf"), Msb(new byte[100], 50, tile.Length / 2));
            File.WriteAllBytes(Path.Combine(folder, "w001001.adf"), Msb(new byte[100], (short)(tile.Length / 2), tile));
            return Path.Combine(folder, "hdr.adf");
        }

        [Fact]
        public void ArcInfoFloatAndRunLengthIntegerGridsBecomeTerrainLayers()
        {
            using (var folder = new TestFolder())
            {
                // The float tile is four columns by two rows, so each row's fourth value lies past
                // the grid's three columns. -float.MaxValue marks the no-data cell at column 2,
                // row 0.
                string floats = WriteArcInfoGrid(Path.Combine(folder.Root, "floats"), 2, Msb(1.5f, 2f, -float.MaxValue, 0f, 4f, 5f, 6f, 0f));
                // literal runs of bytes above the tile's minimum (-10), with one no-data run (0xFF: one cell)
                string integers = WriteArcInfoGrid(Path.Combine(folder.Root, "integers"), 1, new byte[] { 0xD7, 1, 0xF6, 2, 20, 30, 0xFF, 5, 60, 70, 80, 0, 0, 0 });

                // The float grid is read in metres and the integer grid in feet, so only the
                // integer values are multiplied by 0.3048.
                var floatTerrain = CoverageDataToTerrainDataConverter.ReadTerrain(floats, "m", null);
                var integerTerrain = CoverageDataToTerrainDataConverter.ReadTerrain(integers, "ft", null);

                Assert.Equal(3, floatTerrain.GetGridWidthInPixels());
                Assert.Equal(2, floatTerrain.GetGridHeightInPixels());
                // Cell (1, 1) is the tile's value at index row * 4 + column = 5, which is 5.
                Assert.Equal(5f, floatTerrain.GetValueAtGridCoordinate(1, 1));
                Assert.Equal(CoverageDataToTerrainDataConverter.NoData, floatTerrain.GetValueAtGridCoordinate(2, 0));
                // The bounds' north-west corner at 10.0, 50.0 moves half a cell in, to 10.005 and
                // 49.995.
                Assert.Equal(49.995, floatTerrain.GetTopLeftPosition().Latitude, 6);
                Assert.Equal(10.005, floatTerrain.GetTopLeftPosition().Longitude, 6);
                // 20 ft is 6.096 m and 70 ft is 21.336 m.
                Assert.Equal(20 * 0.3048, integerTerrain.GetValueAtGridCoordinate(1, 0), 3);
                Assert.Equal(70 * 0.3048, integerTerrain.GetValueAtGridCoordinate(1, 1), 3);
                Assert.Equal(CoverageDataToTerrainDataConverter.NoData, integerTerrain.GetValueAtGridCoordinate(2, 0));
            }
        }

        [Fact]
        public void UsgsDemProfilesBecomeATerrainLayer()
        {
            using (var folder = new TestFolder())
            {
                // The DEM header is a 1024-character record of spaces, and put copies each value
                // into it at the given character offset.
                var header = new string(' ', 1024).ToCharArray();
                Action<int, string> put = (start, value) => value.PadLeft(value.Length).CopyTo(0, header, start, value.Length);
                put(156, "     0");
                put(162, "     0");
                put(816, "3.000000E+00");
                put(828, "3.000000E+00");
                put(840, "1.000000E+00");
                put(852, "     1     3");
                var text = new System.Text.StringBuilder(new string(header));
                // Each of the three profiles is one column of two heights in its own
                // 1024-character record. Its position is in arc-seconds with D exponents: 36000 +
                // 3 * profile east (10 degrees plus 3 arc-seconds per column) and 180000 (50
                // degrees) north.
                for (int profile = 0; profile < 3; profile++)
                    text.Append(string.Format("     1{0,6}     2     1{1,24}{2,24}{3,24}{3,24}{3,24}{4,6}{5,6}", profile + 1,
                        (36000 + 3 * profile) + ".0D+00", "180000.0D+00", "100.0D+00", 10 * profile, profile == 1 ? -32767 : 10 * profile + 5).PadRight(1024)).Append('\n');
                string file = Path.Combine(folder.Root, "quad.dem");
                File.WriteAllText(file, text.ToString());

                var terrain = CoverageDataToTerrainDataConverter.ReadTerrain(file, "m", null);

                Assert.Equal(3, terrain.GetGridWidthInPixels());
                Assert.Equal(2, terrain.GetGridHeightInPixels());
                // The 100 each profile carries is added to its heights, and each profile runs from
                // the bottom row up: profile 2's 20 and 25 read back as 120 at row 1 and 125 at
                // row 0.
                Assert.Equal(125f, terrain.GetValueAtGridCoordinate(2, 0));
                Assert.Equal(120f, terrain.GetValueAtGridCoordinate(2, 1));
                Assert.Equal(CoverageDataToTerrainDataConverter.NoData, terrain.GetValueAtGridCoordinate(1, 0));
                // The top row lies one 3 arc-second step north of the profiles' 50 degree start.
                // The first column sits at 10 degrees exactly, not half a cell in.
                Assert.Equal(50 + 3 / 3600.0, terrain.GetTopLeftPosition().Latitude, 9);
                Assert.Equal(10, terrain.GetTopLeftPosition().Longitude, 9);
            }
        }
    }
}
