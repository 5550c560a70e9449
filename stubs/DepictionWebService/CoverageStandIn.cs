/*
 * The stand-in portal's WCS: GetCoverage answers a GeoTIFF (through LibTiff.NET) of the requested
 * box and size, 32-bit float elevations in metres on WGS84, computed from each cell's position:
 * a hill rising towards the centre of the box's region.
 *   geoserver/wcs/?request=GetCoverage&coverage=NAME&bbox=left,bottom,right,top&width=W&height=H
 */
using System;
using System.IO;
using BitMiracle.LibTiff.Classic;

namespace DepictionWebService
{
    public static class CoverageStandIn
    {
        private const TiffTag ModelPixelScale = (TiffTag)33550;
        private const TiffTag ModelTiepoint = (TiffTag)33922;
        private const TiffTag GeoKeyDirectory = (TiffTag)34735;
        private static readonly Tiff.TiffExtendProc parentExtender = Tiff.SetTagExtender(ExtendTags);

        private static void ExtendTags(Tiff tiff)
        {
            var geoTiffTags = new[]
            {
                new TiffFieldInfo(ModelPixelScale, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelPixelScaleTag"),
                new TiffFieldInfo(ModelTiepoint, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelTiepointTag"),
                new TiffFieldInfo(GeoKeyDirectory, -1, -1, TiffType.SHORT, FieldBit.Custom, false, true, "GeoKeyDirectoryTag")
            };
            tiff.MergeFieldInfo(geoTiffTags, geoTiffTags.Length);
            parentExtender?.Invoke(tiff);
        }

        /// <summary>Elevation in metres at a position: 1000 m at the centre of its 10-degree region, falling to 0 at its edge.</summary>
        public static float Elevation(double latitude, double longitude)
        {
            double dLat = (latitude - Math.Floor(latitude / 10) * 10 - 5) / 5, dLon = (longitude - Math.Floor(longitude / 10) * 10 - 5) / 5;
            return (float)(1000 * Math.Max(0, 1 - Math.Sqrt(dLat * dLat + dLon * dLon)));
        }

        public static byte[] GetCoverage(double[] box, int width, int height)
        {
            double left = box[0], top = box[3], cellWidth = (box[2] - box[0]) / width, cellHeight = (box[3] - box[1]) / height;
            var stream = new MemoryStream();
            using (var tiff = Tiff.ClientOpen("coverage", "w", stream, new TiffStream()))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, width);
                tiff.SetField(TiffTag.IMAGELENGTH, height);
                tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 32);
                tiff.SetField(TiffTag.SAMPLEFORMAT, SampleFormat.IEEEFP);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                tiff.SetField(TiffTag.ROWSPERSTRIP, height);
                tiff.SetField(ModelPixelScale, 3, new[] { cellWidth, cellHeight, 0.0 });
                tiff.SetField(ModelTiepoint, 6, new[] { 0.0, 0, 0, left, top, 0 });
                // GeoKeys: model type geographic, raster pixel-is-area, WGS 84
                tiff.SetField(GeoKeyDirectory, 16, new short[] { 1, 1, 0, 3, 1024, 0, 1, 2, 1025, 0, 1, 1, 2048, 0, 1, 4326 });
                var row = new byte[width * 4];
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                        Buffer.BlockCopy(BitConverter.GetBytes(Elevation(top - (y + 0.5) * cellHeight, left + (x + 0.5) * cellWidth)), 0, row, x * 4, 4);
                    tiff.WriteScanline(row, y);
                }
            }
            return stream.ToArray();
        }
    }
}
