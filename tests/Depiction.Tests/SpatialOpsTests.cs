using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.DomainModel.Service;
using Xunit;

namespace Depiction.Tests
{
    [Collection("CommonData")]
    public class SpatialOpsTests
    {
        [Fact]
        public void GeometriesIntersectThroughTheSpatialOpsTheProgramHandsToAddins()
        {
            CommonData.depictionAccessInternalHandle.SpatialOps = new SpatialOps();
            var square = new DepictionGeometry(new LatitudeLongitude(1, 0), new LatitudeLongitude(0, 1));
            var overlapping = new DepictionGeometry(new LatitudeLongitude(1.5, 0.5), new LatitudeLongitude(0.5, 1.5));
            var apart = new DepictionGeometry(new LatitudeLongitude(3, 2), new LatitudeLongitude(2, 3));

            Assert.True(square.Intersects(overlapping));
            Assert.False(square.Intersects(apart));
            Assert.False(square.Intersects(new DepictionGeometry(new NetTopologySuite.Geometries.Polygon(null))));
        }
    }
}
