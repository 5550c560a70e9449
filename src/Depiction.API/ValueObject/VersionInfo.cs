/*
 * Reports the application's version text. A fixed version label and build number are held as
 * constants, while the major and minor numbers are read at run time from the executing assembly's
 * version.
 */
using System.Reflection;

namespace Depiction.API.ValueObject
{
    public static class VersionInfo
    {
        private const string VERSION = @"1.01.o";
        private const string BUILD_NUMBER = @"9670";

        public static string AppVersion { get { return VERSION; } }

        public static string FullVersion(bool isTrialVersion)
        {
            if (isTrialVersion) return string.Format("{0} Trial", AppVersion); 
            return AppVersion;
        }

        /// <summary>
        /// Mixes two sources: major and minor come from assembly metadata, but the build part comes
        /// from BUILD_NUMBER.
        /// </summary>
        public static string MajorMinorBuild { get { return string.Format("{0}.{1}.{2}", MajorNumber, MinorNumber, BuildNumber); } }

        public static int MajorNumber { get { return Assembly.GetExecutingAssembly().GetName().Version.Major; } }

        public static int MinorNumber { get { return Assembly.GetExecutingAssembly().GetName().Version.Minor; } }

        public static string BuildNumber { get { return BUILD_NUMBER;  } }
    }
}
