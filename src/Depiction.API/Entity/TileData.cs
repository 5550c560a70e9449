using Depiction.API.ValueObject;

namespace Depiction.API.Entity
{
    /// <summary>One map tile: its zoom, its cache key, the cached image file and its corners.</summary>
    public class TileData
    {
        public TileData(string zoom, string tileKey, string cachedFilePath, LatitudeLongitude topLeft, LatitudeLongitude bottomRight)
        {
            Zoom = zoom;
            TileKey = tileKey;
            CachedFilePath = cachedFilePath;
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        public string Zoom { get; private set; }
        public string TileKey { get; private set; }
        public string CachedFilePath { get; private set; }
        public LatitudeLongitude TopLeft { get; private set; }
        public LatitudeLongitude BottomRight { get; private set; }
    }
}
