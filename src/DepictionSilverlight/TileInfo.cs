/*
 * Holds one background map tile: its image address, top-left corner and its extent in degrees.
 */
namespace DepictionSilverlight
{
    ///<summary>
    /// contains Tile Info for the background map
    ///</summary>
    public class TileInfo
    {
        public string TileUri { get; set; }
        public LatitudeLongitude TopLeftLatitudeLongitude { get; set; }
        public double WidthInDegrees { get; set; }
        public double HeightInDegrees { get; set; }
        public TileInfo() { }
    }
}
