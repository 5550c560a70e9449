/*
 * Checks that raising terrain under a structure keyed by name replaces its earlier rise instead of
 * stacking on it. The same footprint twice lifts the ground only once, a moved footprint puts the
 * old cells back, and a cell holding -32767 keeps that value.
 */
using Cyrono.Behavior.Addin.UpdateTerrainPlusStructureBehavior;
using NetTopologySuite.Geometries;
using Xunit;
using static Depiction.Tests.TerrainGrids;

namespace Depiction.Tests
{
    public class TerrainStructureTests
    {
        /// <summary>A square round the centres of columns and rows first to last.</summary>
        private static Geometry Around(int first, int last)
        {
            // Padding the cell centres by half a spacing keeps the outer rows and columns inside
            // the square. Envelope orders its bounds itself, so the order of the corner arguments
            // doesn't matter.
            double half = Spacing / 2;
            return new GeometryFactory().ToGeometry(new Envelope(Lon(first) - half, Lon(last) + half, Lat(first) + half, Lat(last) - half));
        }

        [Fact]
        public void AStructureStandsOnceOnTheGroundHoweverOftenItChangesAndLeavesNoDataAlone()
        {
            var terrain = Flat(4, 10f);
            terrain.SetValueAtGridCoordinate(1, 1, -32767f);
            var behavior = new UpdateTerrainPlusStructureBehavior();

            behavior.RaiseTerrainUnder(terrain, "terrain/tower", Around(0, 1), 5);
            behavior.RaiseTerrainUnder(terrain, "terrain/tower", Around(0, 1), 5);
            Assert.Equal(15f, terrain.GetValueAtGridCoordinate(0, 0));
            Assert.Equal(-32767f, terrain.GetValueAtGridCoordinate(1, 1));
            Assert.Equal(10f, terrain.GetValueAtGridCoordinate(2, 2));

            // moved: the old ground goes back, the new ground rises
            behavior.RaiseTerrainUnder(terrain, "terrain/tower", Around(2, 3), 5);
            Assert.Equal(10f, terrain.GetValueAtGridCoordinate(0, 0));
            Assert.Equal(15f, terrain.GetValueAtGridCoordinate(2, 2));
        }
    }
}
