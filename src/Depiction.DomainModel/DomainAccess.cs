/*
 * Static access to the domain side of the running program: the main window, the trial state of
 * the product, the geocoder in use, the data portal's entries, the story's interaction router, view
 * and file persistence, and the usage-log settings from licensing.
 */
using System.Windows;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Interface;
using Depiction.DomainModel.Interaction;
using Depiction.DomainModel.Interface;
using Depiction.PortalAccess;
using Depiction.UI.Core;

namespace Depiction.DomainModel
{
    public static class DomainAccess
    {
        public static Window DepictionWindow { get; set; }

        public static IGeocoder DepictionGeocoder { get; set; }

        public static PortalAccessor PortalAccessor { get; set; }

        /// <summary>
        /// The interaction router of the open story.
        /// </summary>
        public static Router Router { get; set; }

        /// <summary>
        /// The commands run lately, for bug reports.
        /// </summary>
        public static readonly CommandLogger CommandLogger = new CommandLogger();

        /// <summary>
        /// The view of the open story, saved and loaded with it.
        /// </summary>
        public static IVisualData VisualData { get; set; }

        /// <summary>
        /// Saves the open story to its file (Save, Save As, publish to the web).
        /// </summary>
        public static StoryPersistence DepictionPersistence { get; set; }

        public static bool LogUse { get; set; }

        public static string LogKey { get; set; }

        public static bool IsTrialMode
        {
            get { return UIAccess.Product.IsTrialProduct; }
        }

        /// <summary>
        /// The product name and its version, as the main window's title shows them.
        /// </summary>
        public static string DepictionWithVersion
        {
            get { return string.Format("{0} {1}", UIAccess.Product.ProductName, VersionInfo.FullVersion(IsTrialMode)); }
        }
    }
}
