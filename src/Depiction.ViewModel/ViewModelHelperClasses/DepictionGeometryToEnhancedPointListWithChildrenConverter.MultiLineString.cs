/*
 * Turns a multi-line-string geometry into one point list for each of its lines, each built with
 * the given converter by the class's shared coordinate routine.
 */
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using NetTopologySuite.Geometries;

namespace Depiction.ViewModel.ViewModelHelperClasses
{
    public partial class DepictionGeometryToEnhancedPointListWithChildrenConverter
    {
        private static List<EnhancedPointListWithChildren> MultiLineStringGeometryToPointCollectionList(DepictionGeometry geometry, IGeoConverter converter)
        {
            var pointCollList = new List<EnhancedPointListWithChildren>();
            // The geometry must be a GeometryCollection for this cast; an empty collection gives
            // an empty list.
            foreach (Geometry line in ((GeometryCollection)geometry.Geometry).Geometries)
                pointCollList.Add(ICoordinatesToEnhancedPointListWithChildren(line.Coordinates, converter));
            return pointCollList;
        }
    }
}
