/*
 * Turns an elevation file into an elevation element whose Terrain property holds the grid as a
 * TerrainLayer, heights in metres (a file in feet is converted). Read here: GeoTIFF (.tif, .tiff,
 * .gtiff, in strips or tiles; 8/16/32-bit integer or 32/64-bit float samples, placed by its tie point
 * and pixel scale in longitude/latitude or, when its GeoKeys name a WGS 84 UTM zone, in UTM re-gridded
 * like a .dem; over the request's region when it has no tie point), SRTM .hgt and Binary
 * Terrain .bt in geographic coordinates, USGS ASCII .dem (arc-second or UTM profiles, the latter
 * re-gridded to longitude/latitude) and Arc/Info binary grids (.adf, any file of the grid's folder;
 * float or integer cells, geographic or UTM, the latter re-gridded alike). Cells holding the file's
 * no-data value become -32767, the grid's own no-data value. WriteGeoTiff writes a grid as a float GeoTIFF
 * for a story file to keep.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using BitMiracle.LibTiff.Classic;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.DomainModel.Interface;
using DradaVex;

namespace Depiction.DomainModel.Data.Converters
{
    public class CoverageDataToTerrainDataConverter : IDataConverter
    {
        public const float NoData = -32767f;
        private const double MetresPerFoot = 0.3048;
        private readonly string source;
        private readonly string unit;
        private static Tiff.TiffExtendProc parentExtender;

        static CoverageDataToTerrainDataConverter()
        {
            RegisterGeoTiffTags();
        }

        /// <summary>Makes LibTiff know the GeoTIFF placement tags and GDAL's no-data tag, for every file it opens.</summary>
        public static void RegisterGeoTiffTags()
        {
            if (parentExtender == null)
                parentExtender = Tiff.SetTagExtender(tiff =>
                {
                    tiff.MergeFieldInfo(new[]
                    {
                        new TiffFieldInfo(TiffTag.GEOTIFF_MODELPIXELSCALETAG, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelPixelScaleTag"),
                        new TiffFieldInfo(TiffTag.GEOTIFF_MODELTIEPOINTTAG, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelTiepointTag"),
                        new TiffFieldInfo(TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG, -1, -1, TiffType.SHORT, FieldBit.Custom, false, true, "GeoKeyDirectoryTag"),
                        new TiffFieldInfo(TiffTag.GDAL_NODATA, -1, -1, TiffType.ASCII, FieldBit.Custom, true, false, "GDALNoDataValue")
                    }, 4);
                    if (parentExtender != null)
                        parentExtender(tiff);
                }) ?? (t => { });
        }

        /// <param name="source">Where the data comes from ("File", "GetMap").</param>
        /// <param name="unit">The unit of the file's heights: "m" or "ft".</param>
        public CoverageDataToTerrainDataConverter(string source, string unit)
        {
            this.source = source;
            this.unit = unit;
        }

        public ImportedElements ConvertToElements(object data, RequestData requestData)
        {
            var result = new ImportedElements();
            TerrainLayer terrain = ReadTerrain((string)data, unit, requestData.RegionExtent);
            if (terrain == null)
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("Could not read elevation data from {0} ({1})", requestData.SourceName, source));
                return result;
            }
            var element = CommonData.ElementLibrarian.GetPrototype("Depiction.Plugin.Elevation");
            element.AddProperty(new Property("Terrain", "Terrain", terrain, null, null, false) { Visible = false });
            var topLeft = terrain.GetTopLeftPosition();
            var bottomRight = terrain.GetBottomRightPosition();
            element.ZoneOfInfluence.SetGeometry(new DepictionGeometry(topLeft, bottomRight));
            terrain.UpdateVisual();
            if (terrain.Visual != null)
                element.SetImage(terrain.Visual);
            result.GeocodedElements.Add(element);
            return result;
        }

        /// <summary>The file's grid in metres; null when the file is of a kind not read here.</summary>
        public static TerrainLayer ReadTerrain(string fileName, string unit, BoundingBox region)
        {
            double toMetres = string.Equals(unit, "ft", StringComparison.OrdinalIgnoreCase) ? MetresPerFoot : 1;
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".tif":
                case ".tiff":
                case ".gtiff":
                    return ReadGeoTiff(fileName, toMetres, region);
                case ".hgt":
                    return ReadHgt(fileName, toMetres);
                case ".bt":
                    return ReadBinaryTerrain(fileName, toMetres);
                case ".dem":
                    return ReadUsgsDem(fileName, toMetres);
                case ".adf":
                    return ReadArcInfoGrid(fileName, toMetres);
                default:
                    return null;
            }
        }

        private static TerrainLayer ReadGeoTiff(string fileName, double toMetres, BoundingBox region)
        {
            using (Tiff tiff = Tiff.Open(fileName, "r"))
            {
                if (tiff == null)
                    return null;
                int cols = tiff.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
                int rows = tiff.GetField(TiffTag.IMAGELENGTH)[0].ToInt();
                int bits = tiff.GetField(TiffTag.BITSPERSAMPLE)?[0].ToInt() ?? 8;
                var format = (SampleFormat)(tiff.GetField(TiffTag.SAMPLEFORMAT)?[0].ToInt() ?? (int)SampleFormat.UINT);
                double? fileNoData = null;
                var noDataField = tiff.GetField(TiffTag.GDAL_NODATA);
                double parsed;
                if (noDataField != null && double.TryParse(noDataField.Last().ToString().Trim('\0', ' '), NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                    fileNoData = parsed;

                double left, top, xStep, yStep;
                int zone = 0;
                var scale = tiff.GetField(TiffTag.GEOTIFF_MODELPIXELSCALETAG);
                var tiePoint = tiff.GetField(TiffTag.GEOTIFF_MODELTIEPOINTTAG);
                if (scale != null && tiePoint != null)
                {
                    double[] s = scale.Last().ToDoubleArray(), t = tiePoint.Last().ToDoubleArray();
                    xStep = s[0];
                    yStep = s[1];
                    left = t[3] + (0.5 - t[0]) * xStep;
                    top = t[4] - (0.5 - t[1]) * yStep;
                    // ProjectedCSTypeGeoKey (3072) of UTM: WGS 84's EPSG 326zz in the north and 327zz in the south,
                    // NAD83's 269zz (zones 1 to 23, northern; 26929 on are state planes)
                    var keys = tiff.GetField(TiffTag.GEOTIFF_GEOKEYDIRECTORYTAG)?.Last().ToUShortArray() ?? new ushort[0];
                    for (int k = 4; k + 3 < keys.Length; k += 4)
                        if (keys[k] == 3072 && (keys[k + 3] / 100 == 326 || keys[k + 3] / 100 == 327 || keys[k + 3] / 100 == 269 && keys[k + 3] % 100 <= 23))
                            zone = keys[k + 3] / 100 == 327 ? -(keys[k + 3] % 100) : keys[k + 3] % 100;
                }
                else if (region != null)
                {
                    xStep = region.Width / cols;
                    yStep = region.Height / rows;
                    left = region.Left + xStep / 2;
                    top = region.Top - yStep / 2;
                }
                else
                    return null;

                var grid = new float[cols, rows];
                int bytes = bits / 8;
                // a strip file is read a row at a time, a tiled one a tile at a time
                bool tiled = tiff.IsTiled();
                int blockWidth = tiled ? tiff.GetField(TiffTag.TILEWIDTH)[0].ToInt() : cols, blockHeight = tiled ? tiff.GetField(TiffTag.TILELENGTH)[0].ToInt() : 1;
                var block = new byte[tiled ? tiff.TileSize() : tiff.ScanlineSize()];
                for (int y = 0; y < rows; y += blockHeight)
                    for (int x = 0; x < cols; x += blockWidth)
                    {
                        if (tiled ? tiff.ReadTile(block, 0, x, y, 0, 0) < 0 : !tiff.ReadScanline(block, y))
                            return null;
                        for (int row = y; row < Math.Min(rows, y + blockHeight); row++)
                            for (int col = x; col < Math.Min(cols, x + blockWidth); col++)
                            {
                                double value = Sample(block, ((row - y) * blockWidth + col - x) * bytes, bits, format);
                                grid[col, row] = fileNoData.HasValue && value == fileNoData.Value ? NoData : (float)(value * toMetres);
                            }
                    }
                return PlaceGrid(grid, left, top, xStep, yStep, zone);
            }
        }

        /// <summary>
        /// Writes the grid as a one-band float GeoTIFF that ReadTerrain reads back as it is: the tie point puts
        /// the middle of the first cell at the grid's top-left position; no-data cells keep the grid's own value.
        /// </summary>
        public static bool WriteGeoTiff(ITerrain terrain, string fileName)
        {
            int cols = terrain.GetGridWidthInPixels(), rows = terrain.GetGridHeightInPixels();
            LatitudeLongitude topLeft = terrain.GetTopLeftPosition(), bottomRight = terrain.GetBottomRightPosition();
            using (Tiff tiff = Tiff.Open(fileName, "w"))
            {
                tiff.SetField(TiffTag.IMAGEWIDTH, cols);
                tiff.SetField(TiffTag.IMAGELENGTH, rows);
                tiff.SetField(TiffTag.BITSPERSAMPLE, 32);
                tiff.SetField(TiffTag.SAMPLEFORMAT, SampleFormat.IEEEFP);
                tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                tiff.SetField(TiffTag.ROWSPERSTRIP, rows);
                tiff.SetField(TiffTag.GEOTIFF_MODELPIXELSCALETAG, 3, new[] { (bottomRight.Longitude - topLeft.Longitude) / Math.Max(cols - 1, 1), (topLeft.Latitude - bottomRight.Latitude) / Math.Max(rows - 1, 1), 0 });
                tiff.SetField(TiffTag.GEOTIFF_MODELTIEPOINTTAG, 6, new[] { 0.5, 0.5, 0, topLeft.Longitude, topLeft.Latitude, 0 });
                var line = new byte[cols * 4];
                for (int row = 0; row < rows; row++)
                {
                    for (int col = 0; col < cols; col++)
                        Buffer.BlockCopy(BitConverter.GetBytes(terrain.GetValueAtGridCoordinate(col, row)), 0, line, col * 4, 4);
                    tiff.WriteScanline(line, row);
                }
            }
            return true;
        }

        private static double Sample(byte[] line, int offset, int bits, SampleFormat format)
        {
            if (format == SampleFormat.IEEEFP)
                return bits == 64 ? BitConverter.ToDouble(line, offset) : BitConverter.ToSingle(line, offset);
            bool signed = format == SampleFormat.INT;
            switch (bits)
            {
                case 8: return signed ? (sbyte)line[offset] : line[offset];
                case 16: return signed ? BitConverter.ToInt16(line, offset) : BitConverter.ToUInt16(line, offset);
                default: return signed ? BitConverter.ToInt32(line, offset) : BitConverter.ToUInt32(line, offset);
            }
        }

        /// <summary>SRTM: a square of big-endian 16-bit heights, its south-west corner in the file name (N47W123.hgt).</summary>
        private static TerrainLayer ReadHgt(string fileName, double toMetres)
        {
            string name = Path.GetFileNameWithoutExtension(fileName).ToUpperInvariant();
            if (name.Length < 7)
                return null;
            int south = int.Parse(name.Substring(1, 2), CultureInfo.InvariantCulture) * (name[0] == 'S' ? -1 : 1);
            int west = int.Parse(name.Substring(4, 3), CultureInfo.InvariantCulture) * (name[3] == 'W' ? -1 : 1);
            byte[] data = File.ReadAllBytes(fileName);
            int size = (int)Math.Round(Math.Sqrt(data.Length / 2.0));
            var terrain = new TerrainLayer();
            terrain.Create(south, south + 1, west + 1, west, size, size, true, NoData);
            for (int row = 0; row < size; row++)
                for (int col = 0; col < size; col++)
                {
                    int i = 2 * (row * size + col);
                    short value = (short)(data[i] << 8 | data[i + 1]);
                    terrain.SetElevationValue(col, row, value == -32768 ? NoData : (float)(value * toMetres));
                }
            return terrain;
        }

        /// <summary>Binary Terrain 1.x: a 256-byte header, then the heights column by column from the south.</summary>
        private static TerrainLayer ReadBinaryTerrain(string fileName, double toMetres)
        {
            using (var reader = new BinaryReader(File.OpenRead(fileName)))
            {
                if (!new string(reader.ReadChars(10)).StartsWith("binterr"))
                    return null;
                int cols = reader.ReadInt32(), rows = reader.ReadInt32();
                short dataSize = reader.ReadInt16(), floatingPoint = reader.ReadInt16(), horizontalUnits = reader.ReadInt16();
                if (horizontalUnits != 0)
                    return null;
                reader.ReadBytes(4);
                double left = reader.ReadDouble(), right = reader.ReadDouble(), bottom = reader.ReadDouble(), top = reader.ReadDouble();
                reader.ReadInt16();
                float verticalScale = reader.ReadSingle();
                if (verticalScale <= 0)
                    verticalScale = 1;
                reader.BaseStream.Position = 256;
                var terrain = new TerrainLayer();
                terrain.Create(bottom, top, right, left, cols, rows, true, NoData);
                for (int col = 0; col < cols; col++)
                    for (int row = rows - 1; row >= 0; row--)
                    {
                        double value = floatingPoint == 1 ? reader.ReadSingle() : dataSize == 4 ? reader.ReadInt32() : reader.ReadInt16();
                        terrain.SetElevationValue(col, row, value == -32768 ? NoData : (float)(value * verticalScale * toMetres));
                    }
                return terrain;
            }
        }

        /// <summary>
        /// USGS ASCII DEM in 1024-character blocks: a header (record A), then one profile (record B)
        /// a column, west to east, its heights from the south; ground units arc-seconds or UTM metres.
        /// </summary>
        private static TerrainLayer ReadUsgsDem(string fileName, double toMetres)
        {
            string text = File.ReadAllText(fileName).Replace("\r", "").Replace("\n", "");
            Func<int, int, double> field = (start, length) => double.Parse(text.Substring(start, length).Replace('D', 'E'), CultureInfo.InvariantCulture);
            int system = (int)field(156, 6), zone = (int)field(162, 6), profiles = (int)field(858, 6);
            double dx = field(816, 12), dy = field(828, 12), dz = field(840, 12);
            if (system > 1)
                return null;
            var samples = new System.Collections.Generic.List<double[]>();
            int block = 1024;
            for (int p = 0; p < profiles; p++)
            {
                int count = (int)field(block + 12, 6);
                double x = field(block + 24, 24), y = field(block + 48, 24), datum = field(block + 72, 24);
                for (int i = 0; i < count; i++)
                {
                    // 146 heights (I6) after the profile's header in its first block, 170 in each further block
                    int at = i < 146 ? block + 144 + 6 * i : block + 1024 * (1 + (i - 146) / 170) + 6 * ((i - 146) % 170);
                    int value = (int)field(at, 6);
                    samples.Add(new[] { x, y + i * dy, value == -32767 ? double.NaN : (datum + value * dz) * toMetres });
                }
                block += 1024 * (1 + (Math.Max(0, count - 146) + 169) / 170);
            }
            double west = samples.Min(v => v[0]), east = samples.Max(v => v[0]), south = samples.Min(v => v[1]), north = samples.Max(v => v[1]);
            int cols = (int)Math.Round((east - west) / dx) + 1, rows = (int)Math.Round((north - south) / dy) + 1;
            var grid = new float[cols, rows];
            for (int c = 0; c < cols; c++)
                for (int r = 0; r < rows; r++)
                    grid[c, r] = NoData;
            foreach (var v in samples)
                grid[(int)Math.Round((v[0] - west) / dx), (int)Math.Round((north - v[1]) / dy)] = double.IsNaN(v[2]) ? NoData : (float)v[2];

            return system == 0 ? PlaceGrid(grid, west / 3600, north / 3600, dx / 3600, dy / 3600, 0) : PlaceGrid(grid, west, north, dx, dy, zone);
        }

        /// <summary>
        /// Arc/Info binary grid, the folder of the chosen .adf: hdr.adf (cell type, tile layout), dblbnd.adf
        /// (outer bounds), w001001x.adf (each tile's offset and size in 16-bit words), w001001.adf (the
        /// tiles, row by row of tiles) and, if there, prj.adf naming the projection (geographic or UTM).
        /// </summary>
        private static TerrainLayer ReadArcInfoGrid(string fileName, double toMetres)
        {
            string folder = Path.GetDirectoryName(fileName);
            byte[] header = File.ReadAllBytes(Path.Combine(folder, "hdr.adf")), bounds = File.ReadAllBytes(Path.Combine(folder, "dblbnd.adf"));
            byte[] index = File.ReadAllBytes(Path.Combine(folder, "w001001x.adf")), data = File.ReadAllBytes(Path.Combine(folder, "w001001.adf"));
            bool isFloat = BigEndian(header, 16, 4) == 2, compressed = !isFloat && BigEndian(header, 20, 4) == 0;
            double dx = BigEndianDouble(header, 256), dy = BigEndianDouble(header, 264);
            int tilesPerRow = BigEndian(header, 288, 4), tileWidth = BigEndian(header, 296, 4), tileHeight = BigEndian(header, 304, 4);
            double west = BigEndianDouble(bounds, 0), south = BigEndianDouble(bounds, 8), east = BigEndianDouble(bounds, 16), north = BigEndianDouble(bounds, 24);
            int cols = (int)Math.Round((east - west) / dx), rows = (int)Math.Round((north - south) / dy), zone = 0;
            string prj = Path.Combine(folder, "prj.adf");
            if (File.Exists(prj))
            {
                var entries = File.ReadAllLines(prj).Select(l => l.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)).Where(w => w.Length > 1).ToList();
                Func<string, string> entry = key => entries.Where(w => w[0].Equals(key, StringComparison.OrdinalIgnoreCase)).Select(w => w[1]).FirstOrDefault();
                string projection = entry("Projection") ?? "GEOGRAPHIC";
                if (projection.Equals("UTM", StringComparison.OrdinalIgnoreCase))
                    zone = int.Parse(entry("Zone"), CultureInfo.InvariantCulture);
                else if (!projection.Equals("GEOGRAPHIC", StringComparison.OrdinalIgnoreCase))
                    return null;
            }
            var grid = new float[cols, rows];
            for (int t = 0; 108 + 8 * t <= index.Length; t++)
            {
                int at = 2 * BigEndian(index, 100 + 8 * t, 4) + 2, size = 2 * BigEndian(index, 104 + 8 * t, 4);
                var cells = Enumerable.Repeat(double.NaN, tileWidth * tileHeight).ToArray();
                for (int i = 0; i < cells.Length && !compressed && 4 * i + 4 <= size; i++)
                    cells[i] = isFloat ? BitConverter.ToSingle(BitConverter.GetBytes(BigEndian(data, at + 4 * i, 4)), 0) : BigEndian(data, at + 4 * i, 4);
                if (compressed && size > 0)
                    ReadIntegerTile(data, at, at + size, cells);
                for (int i = 0; i < cells.Length; i++)
                {
                    int col = t % tilesPerRow * tileWidth + i % tileWidth, row = t / tilesPerRow * tileHeight + i / tileWidth;
                    // no-data: the most negative float, or -2147483647 in an integer grid
                    if (col < cols && row < rows)
                        grid[col, row] = double.IsNaN(cells[i]) || cells[i] <= -float.MaxValue || cells[i] == -2147483647 ? NoData : (float)(cells[i] * toMetres);
                }
            }
            return PlaceGrid(grid, west + dx / 2, north - dy / 2, dx, dy, zone);
        }

        /// <summary>
        /// An integer tile: its type, the size and value of its minimum (added to every cell), then constant (0x00),
        /// raw 1/4/8/16/32-bit cells (the type is the bit count), runs of literals or of no-data (0xCF 16-bit,
        /// 0xD7 8-bit, 0xDF the minimum alone), or counted runs of one value (0xE0 32-bit, 0xF0 16-bit, 0xF8/0xFC 8-bit).
        /// </summary>
        private static void ReadIntegerTile(byte[] data, int at, int end, double[] cells)
        {
            int type = data[at], minSize = data[at + 1], min = minSize > 0 ? BigEndian(data, at + 2, minSize) : 0, p = at + 2 + minSize, n = 0;
            Func<int, int, int> value = (offset, bytes) => bytes == 0 ? 0 : bytes == 1 ? data[offset] : BigEndian(data, offset, bytes);
            if (type == 0x00)
                for (int i = 0; i < cells.Length; i++)
                    cells[i] = min;
            else if (type <= 0x20)
                for (int i = 0; i < cells.Length; i++)
                    cells[i] = min + (type < 8 ? data[p + i * type / 8] >> (8 - type - i * type % 8) & ((1 << type) - 1) : value(p + i * type / 8, type / 8));
            else
            {
                int literal = type == 0xCF ? 2 : type == 0xD7 ? 1 : 0, repeated = type == 0xE0 ? 4 : type == 0xF0 ? 2 : type == 0xF8 || type == 0xFC ? 1 : 0;
                if (literal == 0 && repeated == 0 && type != 0xDF)
                    return;
                while (n < cells.Length && p < end)
                {
                    int marker = data[p++];
                    if (repeated > 0)
                    {
                        int run = min + value(p, repeated);
                        p += repeated;
                        for (int k = 0; k < marker && n < cells.Length; k++)
                            cells[n++] = run;
                    }
                    else if (marker > 127)
                        n += 256 - marker;
                    else
                        for (int k = 0; k < marker && n < cells.Length; k++, p += literal)
                            cells[n++] = min + value(p, literal);
                }
            }
        }

        private static int BigEndian(byte[] bytes, int at, int size)
        {
            int result = (sbyte)bytes[at];
            for (int i = 1; i < size; i++)
                result = result << 8 | bytes[at + i];
            return result;
        }

        private static double BigEndianDouble(byte[] bytes, int at)
        {
            return BitConverter.Int64BitsToDouble((long)BigEndian(bytes, at, 4) << 32 | (uint)BigEndian(bytes, at + 4, 4));
        }

        /// <summary>
        /// The grid (its north-west cell at west, north; cells dx, dy apart) as a TerrainLayer: in longitude/latitude
        /// as it is, or, given a UTM zone (negative in the south), re-gridded to longitude/latitude.
        /// </summary>
        private static TerrainLayer PlaceGrid(float[,] grid, double west, double north, double dx, double dy, int zone)
        {
            int cols = grid.GetLength(0), rows = grid.GetLength(1);
            double east = west + (cols - 1) * dx, south = north - (rows - 1) * dy;
            var terrain = new TerrainLayer();
            if (zone == 0)
            {
                terrain.Create(south, north, east, west, cols, rows, true, NoData);
                for (int c = 0; c < cols; c++)
                    for (int r = 0; r < rows; r++)
                        terrain.SetElevationValue(c, r, grid[c, r]);
                return terrain;
            }
            var utm = ProjNet.CoordinateSystems.ProjectedCoordinateSystem.WGS84_UTM(Math.Abs(zone), zone > 0);
            var factory = new ProjNet.CoordinateSystems.Transformations.CoordinateTransformationFactory();
            var toGeo = factory.CreateFromCoordinateSystems(utm, ProjNet.CoordinateSystems.GeographicCoordinateSystem.WGS84).MathTransform;
            var toUtm = factory.CreateFromCoordinateSystems(ProjNet.CoordinateSystems.GeographicCoordinateSystem.WGS84, utm).MathTransform;
            var corners = new[] { toGeo.Transform(new[] { west, north }), toGeo.Transform(new[] { east, north }), toGeo.Transform(new[] { west, south }), toGeo.Transform(new[] { east, south }) };
            double left = corners.Min(c => c[0]), right = corners.Max(c => c[0]), bottom = corners.Min(c => c[1]), top = corners.Max(c => c[1]);
            terrain.Create(bottom, top, right, left, cols, rows, true, NoData);
            for (int c = 0; c < cols; c++)
                for (int r = 0; r < rows; r++)
                {
                    double[] en = toUtm.Transform(new[] { left + c * (right - left) / Math.Max(cols - 1, 1), top - r * (top - bottom) / Math.Max(rows - 1, 1) });
                    int uc = (int)Math.Round((en[0] - west) / dx), ur = (int)Math.Round((north - en[1]) / dy);
                    terrain.SetElevationValue(c, r, uc >= 0 && ur >= 0 && uc < cols && ur < rows ? grid[uc, ur] : NoData);
                }
            return terrain;
        }
    }
}
