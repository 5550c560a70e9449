/*
 * Checks flood contours traced on a Coverage built from a TerrainLayer. Basin makes a 9 by 9 grid
 * at 100 with a 3 by 3 pit at 10. Flood traces the contour at the centre cell's elevation plus a
 * depth and turns the rings into a polygon. The assertions check the cells that polygon spans and
 * covers. Further tests cover no-data cells, out-of-grid reads, and edits made through the
 * Coverage after a flood.
 */
using System;
using System.Collections;
using DradaVex;
using GarteTro;
using NetTopologySuite.Geometries;
using Xunit;

namespace Depiction.Tests
{
    public class FloodTests
    {
        /// <summary>A 9 by 9 terrain at 100 m with a 10 m basin in cells 3 to 5.</summary>
        private static TerrainLayer Basin()
        {
            TerrainLayer terrain = TerrainGrids.Flat(9, 100f);
            for (int col = 3; col <= 5; col++)
                for (int row = 3; row <= 5; row++)
                    terrain.SetValueAtGridCoordinate(col, row, 10f);
            return terrain;
        }

        private static Polygon Flood(Coverage data, double metersAboveGround)
        {
            // Every flood starts at the centre cell, column 4, row 4, inside the pit.
            double lon = TerrainGrids.Lon(4), lat = TerrainGrids.Lat(4);
            var rings = new ArrayList();
            // The level is the ground height at the start plus the requested depth. At the pit
            // that is 10 + 5 = 15, between the pit and the surrounding 100.
            data.FloodContours(lon, lat, data.GetClosestElevationValue(lon, lat) + metersAboveGround, 1.1, rings);
            return TerrainGrids.ToPolygon(rings, lon, lat, 0);
        }

        [Fact]
        public void FloodInABasinRingsTheLowCellsAndNotTheHighOnes()
        {
            using (TerrainLayer terrain = Basin())
            using (Coverage data = TerrainGrids.ToCoverage(terrain))
            {
                Assert.Equal(10f, data.GetClosestElevationValue(TerrainGrids.Lon(4), TerrainGrids.Lat(4)));
                // The flood behaviours read the resolution as meters: 0.01 degrees of longitude near 50 N.
                Assert.InRange(terrain.GetGridResolution(), 700, 730);
                Polygon flood = Flood(data, 5);

                // The ring runs through the first high cells round the basin.
                Assert.True(flood.IsValid);
                TerrainGrids.AssertSpans(flood, 2, 6, 2, 6);
                for (int col = 3; col <= 5; col++)
                    for (int row = 3; row <= 5; row++)
                        Assert.True(TerrainGrids.Covers(flood, col, row));
                // Cells beyond the first ring of high ground stay outside the flood.
                Assert.False(TerrainGrids.Covers(flood, 1, 4));
                Assert.False(TerrainGrids.Covers(flood, 7, 7));
            }
        }

        [Fact]
        public void TerrainNoDataCellsStayDryAndHaveNoElevation()
        {
            using (TerrainLayer terrain = Basin())
            {
                for (int row = 3; row <= 5; row++)
                    terrain.SetValueAtGridCoordinate(5, row, -32767f);
                using (Coverage data = TerrainGrids.ToCoverage(terrain))
                {
                    // A no-data cell reads as NaN, not as -32767.
                    Assert.True(float.IsNaN(data.GetClosestElevationValue(TerrainGrids.Lon(5), TerrainGrids.Lat(5))));
                    // A point off the grid also reads as NaN.
                    Assert.True(float.IsNaN(data.GetClosestElevationValue(TerrainGrids.Lon(20), TerrainGrids.Lat(4))));
                    // Grid coordinate 9 is one past the last column, and unlike the position
                    // lookups it throws.
                    Assert.Throws<IndexOutOfRangeException>(() => data.GetElevationFromGridCoordinates(9, 0));

                    // With column 5 gone, the flood's column span shrinks from 2–6 to 2–5 while
                    // rows stay 2–6.
                    TerrainGrids.AssertSpans(Flood(data, 5), 2, 5, 2, 6);
                }
            }
        }

        [Fact]
        public void EditsAfterAFloodReachTheNextFlood()
        {
            using (TerrainLayer terrain = Basin())
            using (Coverage data = TerrainGrids.ToCoverage(terrain))
            {
                TerrainGrids.AssertSpans(Flood(data, 5), 2, 6, 2, 6);
                // Lowers the cell at (6, 4) to pit height after the first flood has been traced.
                data.SetElevationValue(6, 4, 10f);
                // The next flood sees the edit: the column span grows from 2–6 to 2–7 and the rows
                // stay 2–6.
                TerrainGrids.AssertSpans(Flood(data, 5), 2, 7, 2, 6);
            }
        }
    }
}
