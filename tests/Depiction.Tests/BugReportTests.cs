/*
 * Checks that BugFactory.SubmitBug writes a report into the folder named by
 * Settings.Default.BugReportFolder and returns its path. The file must hold the error text, the
 * contact address, the user's description, the stack line and a processor count. The setting is
 * pointed at a temporary folder and restored in finally, so later tests in the "CommonData"
 * collection see the earlier value.
 */
using System.IO;
using Depiction.DomainModel.Properties;
using Depiction.Utility;
using Xunit;

namespace Depiction.Tests
{
    [Collection("CommonData")]
    public class BugReportTests
    {
        [Fact]
        public void ABugReportIsFiledWhereTheSettingSaysWithTheUsersWordsAndTheSystemState()
        {
            using (var folder = new TestFolder())
            {
                var previous = Settings.Default.BugReportFolder;
                Settings.Default.BugReportFolder = Path.Combine(folder.Root, "reports");
                try
                {
                    // The message opens with a line break, yet the report's first line must still
                    // carry the error text.
                    var file = BugFactory.SubmitBug("\r\nObject reference not set\r\nat Story.Load", "user@example.org", "Opening a story");

                    Assert.Equal(Settings.Default.BugReportFolder, Path.GetDirectoryName(file));
                    var report = File.ReadAllText(file);
                    Assert.Contains("Object reference not set", report.Split('\n')[0]);
                    Assert.Contains("user@example.org", report);
                    Assert.Contains("Opening a story", report);
                    Assert.Contains("at Story.Load", report);
                    // The system state section must at least list the processor count.
                    Assert.Contains("Processors: ", report);
                }
                finally
                {
                    Settings.Default.BugReportFolder = previous;
                }
            }
        }
    }
}
