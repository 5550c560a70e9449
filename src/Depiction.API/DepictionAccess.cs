/*
 * Static entry point to the host's services for plug-ins and API code: every member reads through
 * the IDepictionAccess instance that the host hands in at start-up.
 */
using System.Windows.Threading;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.API
{
    /// <summary>
    /// Each getter and method reads Instance at the moment it is called, so nothing here caches a
    /// service, and replacing Instance redirects every later call.
    /// </summary>
    public static class DepictionAccess
    {
        /// <summary>
        /// Must be set before any other member is used; while it is null, each of them throws a
        /// NullReferenceException when it dereferences Instance.
        /// </summary>
        public static IDepictionAccess Instance { get; set; }

        public static UserConfigurableProperties UserConfigurableProperties { get { return Instance.UserConfigurableProperties; } }
        /// <summary>
        /// The channel FluidFlow uses for its messages and ExceptionHandler uses for its log
        /// entries and user notifications.
        /// </summary>
        public static INotificationService NotificationService { get { return Instance.NotificationService; } }
        /// <summary>
        /// A WPF Dispatcher: code on another thread can pass work to its Invoke or BeginInvoke to
        /// run it on the thread the dispatcher belongs to.
        /// </summary>
        public static Dispatcher ForegroundThreadDispatcher { get { return Instance.ForegroundThreadDispatcher; } }
        public static ISpatialOps SpatialOps { get { return Instance.SpatialOps; } }
        public static IDepiction Depiction { get { return Instance.Depiction; } }
        public static ILibrarian Librarian { get { return Instance.Librarian; } }
        public static LatitudeLongitude LastMouseUpLatLon { get { return Instance.LastMouseUpLatLon; } }
        public static IZoneOfInfluenceFactory ZoneOfInfluenceFactory { get { return Instance.ZoneOfInfluenceFactory; } }
        public static IGeoConverter PixelConverter { get { return Instance.PixelConverter; } }
        public static IWfsElementFactory WfsElementFactory { get { return Instance.WfsElementFactory; } }
        public static IPortalElementRetriever PortalElementRetriever { get { return Instance.PortalElementRetriever; } }
        public static IArcImsImageRetriever ArcImsImageRetriever { get { return Instance.ArcImsImageRetriever; } }
        public static IImageWarper ImageWarper { get { return Instance.ImageWarper; } }
        public static IPropertyFactory PropertyFactory { get { return Instance.PropertyFactory; } }
        public static IFileBrowser FileBrowser { get { return Instance.FileBrowser; } }
        public static IColorMapFactory ColorMapFactory { get { return Instance.ColorMapFactory; } }
        public static IApplicationPathService ApplicationPathService { get { return Instance.ApplicationPathService; } }

        /// <summary>
        /// The cache calls hand their arguments straight to Instance, so what is stored and which
        /// strings come back depend on the host's implementation.
        /// </summary>
        public static string CacheFile(byte[] buffer, string fileName) { return Instance.CacheFile(buffer, fileName); }
        public static string RetrieveCachedFilePath(string fileName) { return Instance.RetrieveCachedFilePath(fileName); }
        public static string CacheTile(System.Drawing.Bitmap tileToCache, string tileKey) { return Instance.CacheTile(tileToCache, tileKey); }
        public static string RetrieveCachedTile(string tileKey) { return Instance.RetrieveCachedTile(tileKey); }
        /// <summary>
        /// Takes a tile key and two corners; RetrieveCachedWarp takes a tile key and gives back a
        /// BoundingBox.
        /// </summary>
        public static void CacheWarp(string tileKey, LatitudeLongitude topLeft, LatitudeLongitude bottomRight) { Instance.CacheWarp(tileKey, topLeft, bottomRight); }
        public static BoundingBox RetrieveCachedWarp(string tileKey) { return Instance.RetrieveCachedWarp(tileKey); }
        public static void DeleteCachedFile(string fileName) { Instance.DeleteCachedFile(fileName); }
    }
}
