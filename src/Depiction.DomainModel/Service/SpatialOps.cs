/*
 * Intersection tests between zones of influence: vector geometries through NetTopologySuite, a
 * grid (coverage) through the cells that hold data inside the other geometry.
 */
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using NetTopologySuite.Geometries;

namespace Depiction.DomainModel.Service
{
    public class SpatialOps : ISpatialOps
    {
        public bool Intersects(DepictionGeometry sp1, IDepictionSpatialData sp2)
        {
            if (sp1 == null || sp2 == null || sp1.IsEmpty || sp2.IsEmpty) return false;
            var grid = sp2 as IGridSpatialData;
            if (grid != null) return Intersects(grid, sp1);
            var other = sp2 as DepictionGeometry;
            return other != null && sp1.Geometry.Intersects(other.Geometry);
        }

        /// <summary>
        /// True when a cell of the grid that holds data (a value other than 0) has its centre
        /// inside the other geometry.
        /// </summary>
        public bool Intersects(IGridSpatialData sp1, IDepictionSpatialData sp2)
        {
            var other = sp2 as DepictionGeometry;
            if (sp1 == null || other == null || sp1.IsEmpty || other.IsEmpty) return false;
            var gridBox = new DepictionGeometry(sp1.TopLeft, sp1.BottomRight);
            if (!gridBox.Geometry.Intersects(other.Geometry)) return false;
            var factory = other.Geometry.Factory;
            for (int row = 0; row < sp1.PixelHeight; row++)
                for (int column = 0; column < sp1.PixelWidth; column++)
                    if (sp1.GetValueAtColumnRow(column, row) != 0 &&
                        other.Geometry.Intersects(factory.CreatePoint(new Coordinate(sp1.x(column), sp1.y(row)))))
                        return true;
            return false;
        }
    }
}
