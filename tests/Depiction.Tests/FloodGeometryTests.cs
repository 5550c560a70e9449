using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Factory;
using Xunit;

namespace Depiction.Tests
{
    public class FloodGeometryTests
    {
        /// <summary>
        /// A terrain grid of 0.01 degree cells whose north-west corner cell is centred on 47.1 N,
        /// 122.1 W; rows go south, columns east.
        /// </summary>
        private class GridTerrain : ITerrain
        {
            private readonly float[,] heights;

            public GridTerrain(float[,] heightsByRowThenColumn)
            {
                heights = heightsByRowThenColumn;
            }

            public int GetGridWidthInPixels() { return heights.GetLength(1); }
            public int GetGridHeightInPixels() { return heights.GetLength(0); }
            public int GetRow(double lat) { return (int)System.Math.Round((47.1 - lat) / 0.01); }
            public int GetColumn(double lon) { return (int)System.Math.Round((lon + 122.1) / 0.01); }
            public float GetValueAtGridCoordinate(int col, int row) { return heights[row, col]; }
            public void SetValueAtGridCoordinate(int col, int row, float value) { heights[row, col] = value; }
            public float GetConvolvedValue(int col, int row, int kernel) { return heights[row, col]; }
            public LatitudeLongitude GetTopLeftPosition() { return new LatitudeLongitude(47.1, -122.1); }
            public LatitudeLongitude GetBottomRightPosition() { return new LatitudeLongitude(GetLatitude(GetGridHeightInPixels() - 1), GetLongitude(GetGridWidthInPixels() - 1)); }
            public string GetProjectionInWkt() { return null; }
            public bool IsFloatMode() { return true; }
            public double GetGridResolution() { return 0.01; }
            public double GetLatitude(int row) { return 47.1 - row * 0.01; }
            public double GetLongitude(int col) { return -122.1 + col * 0.01; }
            public ImageObjectMetadata Visual { get { return null; } }
            public void UpdateVisual() { }
        }

        // Two low basins split by a ridge (column 2); the west basin has a knoll (row 1, column 0).
        private static readonly GridTerrain valley = new GridTerrain(new float[,]
                                                                         {
                                                                             { 1, 1, 9, 1, 1 },
                                                                             { 5, 1, 9, 1, 1 },
                                                                             { 1, 1, 9, 1, 1 },
                                                                         });

        [Fact]
        public void TheFloodCoversTheCellsBelowItsLevelJoinedToThePlaceItStarts()
        {
            var flood = (DepictionGeometry)new ZoneOfInfluenceFactory().CreateFloodGeometryFromTerrain(valley, new LatitudeLongitude(47.1, -122.1), 2);

            Assert.Equal("Polygon", flood.GeometryType);
            // five wet cells of the west basin, each 0.01 x 0.01 degrees; the knoll stays dry
            Assert.Equal(5 * 0.0001, flood.Area, 9);
            Assert.True(flood.Geometry.Contains(new NetTopologySuite.Geometries.Point(-122.09, 47.08)));
            Assert.False(flood.Geometry.Contains(new NetTopologySuite.Geometries.Point(-122.1, 47.09)));
            Assert.False(flood.Geometry.Intersects(new NetTopologySuite.Geometries.Point(-122.07, 47.1)));
        }

        [Fact]
        public void AFloodHighEnoughCrossesTheRidgeAndRisesOverTheKnoll()
        {
            var flood = (DepictionGeometry)new ZoneOfInfluenceFactory().CreateFloodGeometryFromTerrain(valley, new LatitudeLongitude(47.1, -122.1), 9);

            Assert.Equal(15 * 0.0001, flood.Area, 9);
        }

        [Fact]
        public void NothingFloodsFromHighGroundOrFromOffTheGrid()
        {
            var factory = new ZoneOfInfluenceFactory();

            Assert.True(factory.CreateFloodGeometryFromTerrain(valley, new LatitudeLongitude(47.1, -122.08), 2).IsEmpty);
            Assert.True(factory.CreateFloodGeometryFromTerrain(valley, new LatitudeLongitude(48, -122.1), 2).IsEmpty);
        }
    }
}
