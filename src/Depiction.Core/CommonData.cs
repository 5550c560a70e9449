/*
 * The program's shared state: the open story, the access object handed to add-ins (the same
 * object as Depiction.API.DepictionAccess.Instance), the element librarian, the undo stack and the
 * services that start-up plugs in.
 */
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.NonWPFConverters;
using Depiction.Core.Service;
using Depiction.Core.ValueObject;

namespace Depiction.Core
{
    public static class CommonData
    {
        private static IStory story;
        private static GeocoderCache geocodingCache;
        private static ElementLibrarian elementLibrarian;

        public static readonly DepictionAccessInternal depictionAccessInternalHandle;
        public static readonly DoUndoStack DoUndoStack = new DoUndoStack();

        /// <summary>
        /// The whole world as the map shows it (Mercator stops short of the poles).
        /// </summary>
        public static readonly BoundingBox WorldLatLongBoundingBox = new BoundingBox(new LatitudeLongitude(85.05112878, -180), new LatitudeLongitude(-85.05112878, 180));

        static CommonData()
        {
            depictionAccessInternalHandle = new DepictionAccessInternal
                                                {
                                                    ApplicationPathService = new ApplicationPathService()
                                                };
            DepictionAccess.Instance = depictionAccessInternalHandle;
        }

        /// <summary>
        /// The open story; add-ins find its elements through DepictionAccess.Depiction and create
        /// new ones from its prototypes through DepictionAccess.Librarian.
        /// </summary>
        public static IStory Story
        {
            get { return story; }
            set
            {
                story = value;
                depictionAccessInternalHandle.Depiction = value as IDepiction;
                depictionAccessInternalHandle.Librarian = ElementLibrarian;
            }
        }

        public static ElementLibrarian ElementLibrarian
        {
            get { return elementLibrarian ?? (elementLibrarian = new ElementLibrarian()); }
        }

        public static bool IsOnlyInstanceOfDepiction { get; set; }
        public static bool ApplicationClosing { get; set; }
        public static IRoadGraphFactory RoadGraphFactory { get; set; }
        public static IActionRunner ActionRunner { get; set; }
        public static ILiveEmailReportReaderService LiveEmailReportService { get; set; }
        public static IGeometryToTextConverter GeometryToTextConverter { get; set; }

        public static IGeoConverter PixelConverter
        {
            get { return depictionAccessInternalHandle.PixelConverter; }
        }

        public static GeocoderCache GeocodingCache
        {
            get { return geocodingCache ?? (geocodingCache = new GeocoderCache()); }
        }
    }
}
