/*
 * Builds small terrains and coverages on a fixed grid whose cell (col, row) sits at Lon(col),
 * Lat(row), and turns GeoProcessor's rings into NetTopologySuite polygons for checks on extent and
 * containment. Flat fills a height array and passes it to Grid, which creates the TerrainLayer.
 * ToCoverage copies any terrain cell by cell into a Coverage. ToPolygon, Covers and AssertSpans
 * measure outlines in the same Lon and Lat terms.
 */
using System.Collections;
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using DradaVex;
using GarteTro;
using NetTopologySuite.Geometries;

namespace Depiction.Tests
{
    /// <summary>Small terrains for the terrain tests: cells 0.01 degrees apart, row 0 at the top.</summary>
    internal static class TerrainGrids
    {
        public const double Left = 10.0;
        public const double Top = 50.0;
        public const double Spacing = 0.01;

        /// <summary>
        /// Latitude falls as the row grows: Lon(3) is 10.03 and Lat(2) is 49.98.
        /// </summary>
        public static double Lon(int col) { return Left + col * Spacing; }
        public static double Lat(int row) { return Top - row * Spacing; }

        /// <summary>A size by size terrain of the given height everywhere.</summary>
        public static TerrainLayer Flat(int size, float height)
        {
            var heights = new float[size, size];
            for (int col = 0; col < size; col++)
                for (int row = 0; row < size; row++)
                    heights[row, col] = height;
            return Grid(heights);
        }

        /// <summary>A terrain of the given heights, rows from the top.</summary>
        public static TerrainLayer Grid(float[,] heightsByRowThenColumn)
        {
            int rows = heightsByRowThenColumn.GetLength(0), columns = heightsByRowThenColumn.GetLength(1);
            var terrain = new TerrainLayer();
            // The bounds are given bottom, top, right, left, then columns and rows. They use the
            // last cell's Lat and Lon rather than one step beyond, so the corner cells sit on the
            // corner positions.
            terrain.Create(Lat(rows - 1), Top, Lon(columns - 1), Left, columns, rows, true, -32767f);
            // The array is indexed [row, col], but SetElevationValue takes the column first.
            for (int col = 0; col < columns; col++)
                for (int row = 0; row < rows; row++)
                    terrain.SetElevationValue(col, row, heightsByRowThenColumn[row, col]);
            return terrain;
        }

        /// <summary>Copies a terrain into a new Coverage the way the flood behaviour does.</summary>
        public static Coverage ToCoverage(ITerrain terrain)
        {
            var data = new Coverage();
            LatitudeLongitude topLeft = terrain.GetTopLeftPosition();
            LatitudeLongitude bottomRight = terrain.GetBottomRightPosition();
            // The coverage takes the terrain's corner positions, size and float mode. The copy
            // loop then uses x as the column and y as the row.
            data.Create(bottomRight.Latitude, topLeft.Latitude, bottomRight.Longitude, topLeft.Longitude,
                terrain.GetGridWidthInPixels(), terrain.GetGridHeightInPixels(), terrain.IsFloatMode(), 0, "", 0);
            for (int x = 0; x < terrain.GetGridWidthInPixels(); x++)
                for (int y = 0; y < terrain.GetGridHeightInPixels(); y++)
                    data.SetElevationValue(x, y, terrain.GetValueAtGridCoordinate(x, y));
            return data;
        }

        /// <summary>The polygon GeoProcessor makes of the rings, with the first ring as its shell.</summary>
        public static Polygon ToPolygon(ArrayList rings, double seedLon, double seedLat, double tolerance)
        {
            List<LatitudeLongitude>[] points = GeoProcessor.ConvertToPolygon(rings, seedLon, seedLat, tolerance);
            var factory = new GeometryFactory();
            var linearRings = new List<LinearRing>();
            foreach (List<LatitudeLongitude> ring in points)
            {
                var coordinates = new CoordinateList();
                foreach (LatitudeLongitude p in ring)
                    coordinates.Add(new Coordinate(p.Longitude, p.Latitude));
                // CloseRing appends the first coordinate when the ring is open, as a LinearRing
                // requires.
                coordinates.CloseRing();
                linearRings.Add(factory.CreateLinearRing(coordinates.ToCoordinateArray()));
            }
            // The first ring is the shell and any further rings are holes. At least one ring is
            // needed, because linearRings[0] is read.
            return factory.CreatePolygon(linearRings[0], linearRings.GetRange(1, linearRings.Count - 1).ToArray());
        }

        public static bool Covers(Geometry polygon, int col, int row)
        {
            // Contains is false for a point lying on the outline itself, so a cell position must
            // be strictly inside the polygon.
            return polygon.Contains(new Point(Lon(col), Lat(row)));
        }

        /// <summary>Asserts that the outline spans columns minCol to maxCol and rows minRow to maxRow.</summary>
        public static void AssertSpans(Geometry polygon, int minCol, int maxCol, int minRow, int maxRow)
        {
            // Latitude falls with the row, so the envelope's MinY is Lat(maxRow) and its MaxY is
            // Lat(minRow). Each side is compared to five decimals. For spans 1, 5, 2, 5 the
            // expected box runs from 10.01 to 10.05 east and from 49.95 to 49.98 north.
            Envelope e = polygon.EnvelopeInternal;
            Xunit.Assert.Equal(Lon(minCol), e.MinX, 5);
            Xunit.Assert.Equal(Lon(maxCol), e.MaxX, 5);
            Xunit.Assert.Equal(Lat(maxRow), e.MinY, 5);
            Xunit.Assert.Equal(Lat(minRow), e.MaxY, 5);
        }
    }
}
