/*
 * Runs line-of-sight contouring on small made-up terrain. A 21×21 flat layer, in one test with a
 * ridge of height 100 along column 13, is copied into a Coverage. The area visible from the centre
 * cell is traced into a polygon, and cells are tested against it. One test checks that the ridge
 * hides what lies behind it and that the radius caps the range; the other checks that an arc
 * limits sight to one sector.
 */
using System.Collections;
using Depiction.API.Enums;
using Depiction.API.ValueObject;
using DradaVex;
using GarteTro;
using NetTopologySuite.Geometries;
using Xunit;

namespace Depiction.Tests
{
    public class LineOfSightTests
    {
        /// <summary>
        /// Side of the grid in cells; Observer is the middle index, 10 cells from each edge.
        /// </summary>
        private const int Size = 21;
        private const int Observer = 10;

        /// <summary>
        /// Fills a Coverage from the terrain the way the line-of-sight behaviour does: resampled to
        /// the terrain's own cell size, then each cell taken from the terrain.
        /// </summary>
        private static Coverage Resampled(TerrainLayer terrain)
        {
            var data = new Coverage();
            data.Create(TerrainGrids.Lat(Size - 1), TerrainGrids.Top, TerrainGrids.Lon(Size - 1), TerrainGrids.Left, Size, Size, true, -32768f, "", 0);
            // Width in metres of one grid column at the top edge, measured from column 0 to column
            // 1.
            double cellMeters = new LatitudeLongitude(TerrainGrids.Top, TerrainGrids.Left)
                .DistanceTo(new LatitudeLongitude(TerrainGrids.Top, TerrainGrids.Lon(1)), MeasurementSystemAndScale.Metric);
            // Each resampled cell (x, y) takes terrain cell (x / vscale, y / vscale), clamped to
            // index 20. For example, with vscale 2, x = 5 reads terrain column 2. At the terrain's
            // own cell size, the test expects the width to stay 21.
            double vscale = data.ResampleElevationGrid(cellMeters);
            for (int x = 0; x < data.GetWidthInPixels(); x++)
                for (int y = 0; y < data.GetHeightInPixels(); y++)
                    data.SetElevationValue(x, y, terrain.GetValueAtGridCoordinate(System.Math.Min((int)(x / vscale), Size - 1), System.Math.Min((int)(y / vscale), Size - 1)));
            return data;
        }

        private static Polygon Visible(Coverage data, double radius, double start, double stop)
        {
            var rings = new ArrayList();
            // The observer stands at the centre column and row. The traced rings are gathered into
            // the list and turned into one polygon.
            data.LineOfSightContours(TerrainGrids.Lon(Observer), TerrainGrids.Lat(Observer), 2, radius, 0, rings, start, stop);
            return TerrainGrids.ToPolygon(rings, -1000d, -1000d, 0d);
        }

        [Fact]
        public void SightIsBlockedBehindARidgeAndEndsAtTheRange()
        {
            using (TerrainLayer terrain = TerrainGrids.Flat(Size, 0f))
            {
                for (int row = 0; row < Size; row++)
                    terrain.SetValueAtGridCoordinate(13, row, 100f);
                using (Coverage data = Resampled(terrain))
                {
                    Assert.Equal(Size, data.GetWidthInPixels());
                    Polygon visible = Visible(data, 6, 0, 360);

                    // With radius 6, column 6 (4 cells west) and column 12 (2 cells east, before
                    // the ridge at 13) are seen. Column 15 lies behind the ridge. Column 2 and row
                    // 2 are 8 cells away, past the radius.
                    Assert.True(TerrainGrids.Covers(visible, 6, Observer));
                    Assert.True(TerrainGrids.Covers(visible, 12, Observer));
                    Assert.False(TerrainGrids.Covers(visible, 15, Observer));
                    Assert.False(TerrainGrids.Covers(visible, 2, Observer));
                    Assert.False(TerrainGrids.Covers(visible, Observer, 2));
                }
            }
        }

        [Fact]
        public void SightStaysInsideItsArc()
        {
            using (TerrainLayer terrain = TerrainGrids.Flat(Size, 0f))
            using (Coverage data = Resampled(terrain))
            {
                // 45 to 135 degrees counter-clockwise from east: the quarter facing north.
                Polygon visible = Visible(data, 8, 45, 135);

                // Row Observer − 5 falls inside the northward quarter, so row numbers grow toward
                // the south. The cells 5 away to the south, east and west lie outside the 45–135
                // arc.
                Assert.True(TerrainGrids.Covers(visible, Observer, Observer - 5));
                Assert.False(TerrainGrids.Covers(visible, Observer, Observer + 5));
                Assert.False(TerrainGrids.Covers(visible, Observer + 5, Observer));
                Assert.False(TerrainGrids.Covers(visible, Observer - 5, Observer));
            }
        }
    }
}
