/*
 * Checks ZoneOfInfluenceFactory.CreateFloodGeometryFromTerrain on small TerrainGrids grids. The
 * flood is the cells at or below the water level that connect to the start cell, returned as one
 * polygon whose area is a whole number of cells. Cells without data never flood. A start on high
 * ground or off the grid gives an empty geometry.
 */
using Depiction.API.ValueObject;
using Depiction.DomainModel.Factory;
using Xunit;
using static Depiction.Tests.TerrainGrids;

namespace Depiction.Tests
{
    public class FloodGeometryTests
    {
        /// <summary>
        /// Height that marks a cell as having no data.
        /// </summary>
        private const float NoData = -32767f;
        /// <summary>
        /// Area of one grid cell, so each expected area is a cell count times this.
        /// </summary>
        private const double CellArea = Spacing * Spacing;

        /// <summary>
        /// Turns the column and row into the start point through Lon and Lat, then floods the grid
        /// to the given level.
        /// </summary>
        private static DepictionGeometry Flood(float[,] heights, int col, int row, double level)
        {
            return (DepictionGeometry)new ZoneOfInfluenceFactory().CreateFloodGeometryFromTerrain(Grid(heights), new LatitudeLongitude(Lat(row), Lon(col)), level);
        }

        // Two low basins split by a ridge (column 2); the west basin has a knoll (row 1, column 0).
        private static readonly float[,] valley =
            {
                { 1, 1, 9, 1, 1 },
                { 5, 1, 9, 1, 1 },
                { 1, 1, 9, 1, 1 },
            };

        [Fact]
        public void TheFloodCoversTheCellsBelowItsLevelJoinedToThePlaceItStarts()
        {
            // Starts at column 0, row 0 (height 1) with the level at 2.
            var flood = Flood(valley, 0, 0, 2);

            Assert.Equal("Polygon", flood.GeometryType);
            // five wet cells of the west basin; the knoll stays dry
            Assert.Equal(5 * CellArea, flood.Area, 9);
            Assert.True(Covers(flood.Geometry, 1, 2));
            Assert.False(Covers(flood.Geometry, 0, 1));
            // The east basin is just as low, but the ridge of 9 cuts it off from the start, so it
            // stays dry.
            Assert.False(flood.Geometry.Intersects(new NetTopologySuite.Geometries.Point(Lon(3), Lat(0))));

            // At level 9 all 15 cells flood, ridge included, so a cell exactly at the level counts
            // as wet.
            Assert.Equal(15 * CellArea, Flood(valley, 0, 0, 9).Area, 9);
        }

        [Fact]
        public void CellsWithoutDataStayDryAndCarryNoFlood()
        {
            var gap = new float[,]
                {
                    { 1, 1, NoData, 1 },
                    { 9, 9, 9, 9 },
                };

            // From column 0, row 0 at level 5, columns 0 and 1 of the top row flood. The no-data
            // cell blocks column 3, and the bottom row of 9 stays dry, so the area is 2 cells.
            Assert.Equal(2 * CellArea, Flood(gap, 0, 0, 5).Area, 9);
            // A start on the no-data cell floods nothing.
            Assert.True(Flood(gap, 2, 0, 5).IsEmpty);
        }

        [Fact]
        public void AOneRowFloodIsOneCellHigh()
        {
            // A one-row grid still gives full-height cells: three cells' area, not a flat line.
            Assert.Equal(3 * CellArea, Flood(new float[,] { { 1, 1, 1 } }, 0, 0, 2).Area, 9);
        }

        [Fact]
        public void NothingFloodsFromHighGroundOrFromOffTheGrid()
        {
            // The start cell on the ridge (9) is above the level of 2.
            Assert.True(Flood(valley, 2, 0, 2).IsEmpty);
            // The start point is a degree above the grid's top edge.
            Assert.True(new ZoneOfInfluenceFactory().CreateFloodGeometryFromTerrain(Grid(valley), new LatitudeLongitude(Top + 1, Left), 2).IsEmpty);
        }
    }
}
