/*
 * Lists the kinds of map coverage, including the catch-all values All and None.
 */
namespace Depiction.Core.Enumerations
{
    public enum CoverageType
    {
        All,
        Map,
        VirtualEarth,
        MapPoint,
        TerraServer,
        Elevation,
        RoadNetwork,
        WaterBody,
        None,
        Image
    };
}
