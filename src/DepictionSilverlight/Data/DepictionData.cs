/*
 * The published depiction as the loader read it: the region and the viewport corners, the
 * elements, revealers and annotations, and the coordinate format that positions are shown in.
 */
namespace DepictionSilverlight.Data
{
    public class DepictionData
    {
        private static readonly DepictionData instance = new DepictionData();
        public static DepictionData Instance { get { return instance; } }

        public static LatitudeLongitudeFormat LatitudeLongitudeFormat { get; set; }
        public static LatitudeLongitudeSeparator LatitudeLongitudeSeparator { get; set; }

        public LatitudeLongitude RegionTopLeft { get; set; }
        public LatitudeLongitude RegionBottomRight { get; set; }
        public LatitudeLongitude ViewportTopLeft { get; set; }
        public LatitudeLongitude ViewportBottomRight { get; set; }

        public DepictionElement[] Elements { get; set; }
        public RevealerMetadata[] Revealers { get; set; }
        public Annotation[] Annotations { get; set; }
    }
}
