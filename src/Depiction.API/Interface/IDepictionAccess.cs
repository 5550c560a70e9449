/*
 * Single access point that gives plug-ins the application's shared services: notifications,
 * spatial operations, the current depiction, element and property factories, coordinate
 * conversion, file browsing, color maps and paths. It also exposes a cache keyed by a file name or
 * tile key for raw files, bitmap tiles, terrain files and warp corners. Each value is stored under
 * a key and read back by a separate retrieve call with the same key.
 */
using System.Windows.Controls;
using System.Windows.Threading;
using Depiction.API.Entity;
using Depiction.API.ValueObject;

namespace Depiction.API.Interface {
    public interface IDepictionAccess {
        UserConfigurableProperties UserConfigurableProperties { get; }
        INotificationService NotificationService { get; }
        /// <summary>
        /// In WPF, objects can be used only on the thread that owns them, so work from other
        /// threads is queued through this Dispatcher.
        /// </summary>
        Dispatcher ForegroundThreadDispatcher{ get; } 
        ISpatialOps SpatialOps { get; }
        IDepiction Depiction { get; }
        ILibrarian Librarian { get; }
        LatitudeLongitude LastMouseUpLatLon { get; }
        IZoneOfInfluenceFactory ZoneOfInfluenceFactory { get; }
        IGeoConverter PixelConverter { get; }
        IWfsElementFactory WfsElementFactory { get; }
        IPortalElementRetriever PortalElementRetriever { get; }
        IImageWarper ImageWarper { get; }
        IPropertyFactory PropertyFactory { get; }
        IFileBrowser FileBrowser { get; }
        IColorMapFactory ColorMapFactory { get; }
        /// <summary>
        /// This is the only settable member, so the path service can be assigned after the access
        /// object exists.
        /// </summary>
        IApplicationPathService ApplicationPathService { get; set; }

        /// <summary>
        /// Stores raw bytes under fileName and returns a path string; RetrieveCachedFilePath looks
        /// the file up again by the same name.
        /// </summary>
        string CacheFile(byte[] buffer, string fileName);
        string RetrieveCachedFilePath(string fileName);
        string CacheTile(System.Drawing.Bitmap tileToCache, string tileKey);
        string RetrieveCachedTile(string tileKey);
        void CacheTerrainFile(string filename, string tileKey);
        /// <summary>
        /// Records the two corner coordinates for a tile key, and RetrieveCachedWarp reads a
        /// BoundingBox back by that key.
        /// </summary>
        void CacheWarp(string tileKey, LatitudeLongitude topLeft, LatitudeLongitude bottomRight);
        BoundingBox RetrieveCachedWarp(string tileKey);
        void DeleteCachedFile(string fileName);
        IArcImsImageRetriever ArcImsImageRetriever { get; }
    }
}
