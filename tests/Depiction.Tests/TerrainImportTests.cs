using BitMiracle.LibTiff.Classic;
using Depiction.DomainModel.Data.Converters;
using System;
using System.IO;
using Xunit;

namespace Depiction.Tests
{
    public class TerrainImportTests
    {
        [Fact]
        public void GeoTiffInFeetBecomesATerrainLayerInMetresPlacedByItsTiePoint()
        {
            using (var folder = new TestFolder())
            {
                string file = Path.Combine(folder.Root, "dem.tif");
                CoverageDataToTerrainDataConverter.RegisterGeoTiffTags();
                float[,] heights = { { -9999, 10, 20 }, { 30, 40, 123.5f } };
                using (Tiff tiff = Tiff.Open(file, "w"))
                {
                    tiff.SetField(TiffTag.IMAGEWIDTH, 3);
                    tiff.SetField(TiffTag.IMAGELENGTH, 2);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 32);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tiff.SetField(TiffTag.SAMPLEFORMAT, SampleFormat.IEEEFP);
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    tiff.SetField(TiffTag.ROWSPERSTRIP, 2);
                    tiff.SetField(TiffTag.GEOTIFF_MODELPIXELSCALETAG, 3, new[] { 0.01, 0.01, 0 });
                    tiff.SetField(TiffTag.GEOTIFF_MODELTIEPOINTTAG, 6, new[] { 0, 0, 0, 10.0, 50.0, 0 });
                    tiff.SetField(TiffTag.GDAL_NODATA, "-9999");
                    for (int row = 0; row < 2; row++)
                    {
                        var line = new byte[12];
                        for (int col = 0; col < 3; col++)
                            Buffer.BlockCopy(BitConverter.GetBytes(heights[row, col]), 0, line, col * 4, 4);
                        tiff.WriteScanline(line, row);
                    }
                }

                var terrain = CoverageDataToTerrainDataConverter.ReadTerrain(file, "ft", null);

                Assert.Equal(3, terrain.GetGridWidthInPixels());
                Assert.Equal(2, terrain.GetGridHeightInPixels());
                Assert.Equal(123.5 * 0.3048, terrain.GetValueAtGridCoordinate(2, 1), 3);
                Assert.Equal(CoverageDataToTerrainDataConverter.NoData, terrain.GetValueAtGridCoordinate(0, 0));
                Assert.Equal(1, terrain.GetColumn(10.016));
                Assert.Equal(1, terrain.GetRow(49.986));
                Assert.Equal(49.995, terrain.GetTopLeftPosition().Latitude, 6);
                Assert.Equal(10.005, terrain.GetTopLeftPosition().Longitude, 6);
            }
        }
    }
}
