using Depiction.API.ValueObject;

namespace Depiction.API.Entity
{
    /// <summary>An image file placed on the map between two corners, turned by Rotation degrees, with where it came from.</summary>
    public class ImageObjectMetadata
    {
        public ImageObjectMetadata() {}

        public ImageObjectMetadata(string imageFilename, LatitudeLongitude topLeft, LatitudeLongitude bottomRight, string retrievedFrom)
        {
            ImageFilename = imageFilename;
            TopLeft = topLeft;
            BottomRight = bottomRight;
            RetrievedFrom = retrievedFrom;
        }

        public string ImageFilename { get; set; }
        public LatitudeLongitude TopLeft { get; set; }
        public LatitudeLongitude BottomRight { get; set; }
        public string RetrievedFrom { get; set; }
        public double Rotation { get; set; }
        /// <summary>True when the corners come from the image's world file or a geo-alignment.</summary>
        public bool IsGeoReferenced { get; set; }
    }
}
