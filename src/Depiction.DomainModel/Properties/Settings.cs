/*
 * The domain model's user settings: where the product's web service and the data portal are
 * (both point at this machine, where the stand-in server stubs/DepictionWebService answers), and
 * the folder bug reports are filed in (empty: DepictionBugReports in the temp folder).
 */
using System.Configuration;

namespace Depiction.DomainModel.Properties
{
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:8731/DepictionWebService")]
        public string WebServiceAddress
        {
            get { return (string)this["WebServiceAddress"]; }
            set { this["WebServiceAddress"] = value; }
        }

        /// <summary>The portal: its catalogue under catalog/auth/, its coverages under geoserver/wcs/.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://localhost:8732/portal/")]
        public string PortalAddress
        {
            get { return (string)this["PortalAddress"]; }
            set { this["PortalAddress"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string BugReportFolder
        {
            get { return (string)this["BugReportFolder"]; }
            set { this["BugReportFolder"] = value; }
        }
    }
}
