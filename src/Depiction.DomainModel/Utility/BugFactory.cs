/*
 * Files the bug reports the user sends from the bug submitter through BugzScout, in the folder
 * of Settings.BugReportFolder, with the state of the machine and the program.
 */
using System;
using System.IO;
using System.Linq;
using BugzScoutDotNet;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Properties;

namespace Depiction.Utility
{
    public static class BugFactory
    {
        public static string ReportFolder
        {
            get
            {
                var folder = Settings.Default.BugReportFolder;
                return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "DepictionBugReports") : folder;
            }
        }

        /// <returns>The file the report went to.</returns>
        public static string SubmitBug(string errorMessage, string email, string whatWereYouDoing)
        {
            var firstLine = (errorMessage ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            var title = string.Format("{0}: {1}", VersionInfo.AppVersion, firstLine ?? "Report from the help menu");
            var description = string.Format("What the user was doing:\r\n{0}\r\n\r\n{1}\r\n\r\nSystem:\r\n{2}",
                                            whatWereYouDoing, errorMessage, SystemStateGatherer.GetSystemInformation());
            return new BugzScout(ReportFolder, "Depiction", "Bug reports").SubmitBug(title, description, email);
        }
    }
}
