/*
 * Makes zones of influence for add-ins and the program (DepictionAccess.ZoneOfInfluenceFactory):
 * empty ones, points, and the area a flood covers on a terrain grid.
 */
using System.Collections.Generic;
using System.Linq;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using NetTopologySuite.Geometries;
using NetTopologySuite.Operation.Union;

namespace Depiction.DomainModel.Factory
{
    public class ZoneOfInfluenceFactory : IZoneOfInfluenceFactory
    {
        private static readonly GeometryFactory geometryFactory = new GeometryFactory();

        public IZoneOfInfluence CreateEmptyZoneOfInfluence()
        {
            return new ZoneOfInfluence();
        }

        public IZoneOfInfluence CreatePointZoneOfInfluence(LatitudeLongitude latLon)
        {
            return new ZoneOfInfluence(geometryFactory.CreatePoint(new Coordinate(latLon.Longitude, latLon.Latitude)));
        }

        /// <summary>
        /// The water a flood leaves when it rises to elevationOfFlood at position: the cells of the
        /// terrain at or below that elevation (cells without data, -32767 or -32768, stay dry) that are joined to the position's cell through their
        /// sides, as one polygon (holes where higher ground stays dry). Empty when the position is
        /// off the grid or above the flood.
        /// </summary>
        public IDepictionSpatialData CreateFloodGeometryFromTerrain(ITerrain terrain, LatitudeLongitude position, double elevationOfFlood)
        {
            int width = terrain.GetGridWidthInPixels(), height = terrain.GetGridHeightInPixels();
            int startColumn = terrain.GetColumn(position.Longitude), startRow = terrain.GetRow(position.Latitude);
            var flooded = new bool[width, height];
            var toVisit = new Stack<int[]>();
            toVisit.Push(new[] { startColumn, startRow });
            while (toVisit.Count > 0)
            {
                var cell = toVisit.Pop();
                int column = cell[0], row = cell[1];
                if (column < 0 || row < 0 || column >= width || row >= height || flooded[column, row]) continue;
                float elevation = terrain.GetValueAtGridCoordinate(column, row);
                if (elevation == -32767f || elevation == -32768f || !(elevation <= elevationOfFlood)) continue;
                flooded[column, row] = true;
                toVisit.Push(new[] { column + 1, row });
                toVisit.Push(new[] { column - 1, row });
                toVisit.Push(new[] { column, row + 1 });
                toVisit.Push(new[] { column, row - 1 });
            }
            var rows = FloodedRuns(terrain, flooded, width, height).ToList();
            if (rows.Count == 0) return new DepictionGeometry(geometryFactory.CreatePolygon());
            return new DepictionGeometry(CascadedPolygonUnion.Union(rows));
        }

        /// <summary>
        /// The grid resolution, which the terrain gives in meters between columns at its middle
        /// latitude, in degrees of longitude there.
        /// </summary>
        private static double CellSizeInDegrees(ITerrain terrain)
        {
            const double step = 0.001;
            double latitude = (terrain.GetTopLeftPosition().Latitude + terrain.GetBottomRightPosition().Latitude) / 2;
            double metersPerStep = new LatitudeLongitude(latitude, 0).DistanceTo(new LatitudeLongitude(latitude, step), MeasurementSystemAndScale.Metric);
            return terrain.GetGridResolution() / metersPerStep * step;
        }

        /// <summary>
        /// One rectangle for each run of flooded cells along a grid row, reaching half a cell past
        /// the centres of the run's end cells.
        /// </summary>
        private static IEnumerable<Geometry> FloodedRuns(ITerrain terrain, bool[,] flooded, int width, int height)
        {
            double halfColumn = (width > 1 ? (terrain.GetLongitude(width - 1) - terrain.GetLongitude(0)) / (width - 1) : CellSizeInDegrees(terrain)) / 2;
            double halfRow = (height > 1 ? (terrain.GetLatitude(height - 1) - terrain.GetLatitude(0)) / (height - 1) : CellSizeInDegrees(terrain)) / 2;
            for (int row = 0; row < height; row++)
            {
                for (int column = 0; column < width; column++)
                {
                    if (!flooded[column, row]) continue;
                    int first = column;
                    while (column + 1 < width && flooded[column + 1, row]) column++;
                    double left = terrain.GetLongitude(first) - halfColumn, right = terrain.GetLongitude(column) + halfColumn;
                    double top = terrain.GetLatitude(row) - halfRow, bottom = terrain.GetLatitude(row) + halfRow;
                    yield return geometryFactory.ToGeometry(new Envelope(left, right, top, bottom));
                }
            }
        }
    }
}
