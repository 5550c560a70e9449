/*
 * Raises a block of cells in a coverage laid over a flat 8 by 8 terrain, turns the cells above a
 * threshold into outline rings and builds a polygon from them with TerrainGrids, seeded at a point
 * inside the block. The checks pin the ring's closure, the polygon's validity, its extent and
 * which cell positions it contains.
 */
using System.Collections;
using System.Drawing;
using DradaVex;
using GarteTro;
using NetTopologySuite.Geometries;
using Xunit;

namespace Depiction.Tests
{
    public class RasterPolygonTests
    {
        [Fact]
        public void ThresholdedFlowBecomesThePolygonRoundItsCells()
        {
            using (TerrainLayer terrain = TerrainGrids.Flat(8, 0f))
            using (var flowLayer = new Coverage())
            {
                // As the river-flood behaviour: a layer starting at 0 over the terrain, depths added
                // in cells 2 to 4 of rows 3 and 4, the seed found through the terrain's rows.
                Assert.True(flowLayer.Create(TerrainGrids.Lat(7), TerrainGrids.Top, TerrainGrids.Lon(7), TerrainGrids.Left, 8, 8, true, 0, "", 1));
                for (int col = 2; col <= 4; col++)
                    for (int row = 3; row <= 4; row++)
                        flowLayer.AddElevationValue(col, row, 0.5f);
                // The seed comes from the terrain's row and column for Lat(3), Lon(3), a point
                // inside the raised block of columns 2 to 4 and rows 3 to 4.
                int seedRow = terrain.GetRow(TerrainGrids.Lat(3));
                int seedColumn = terrain.GetColumn(TerrainGrids.Lon(3));
                double seedLon = flowLayer.GetLongitude(seedColumn, seedRow, 8, 8);
                double seedLat = flowLayer.GetLatitude(seedColumn, seedRow, 8, 8);

                var coords = new ArrayList();
                // Cells deeper than 0.1 count as flow: the 0.5 added to the block clears it, and
                // the 0 everywhere else does not.
                flowLayer.ConvertRasterToPolygon(0.1, coords);
                var ring = (ArrayList)coords[0];
                Assert.Equal((PointF)ring[0], (PointF)ring[ring.Count - 1]);
                Polygon flow = TerrainGrids.ToPolygon(coords, seedLon, seedLat, 0);

                Assert.True(flow.IsValid);
                // The extent reaches one cell past the raised cells on every side: columns 1 to 5
                // against raised 2 to 4, and rows 2 to 5 against raised 3 to 4.
                TerrainGrids.AssertSpans(flow, 1, 5, 2, 5);
                Assert.True(TerrainGrids.Covers(flow, 3, 4));
                Assert.False(TerrainGrids.Covers(flow, 6, 6));
            }
        }
    }
}
