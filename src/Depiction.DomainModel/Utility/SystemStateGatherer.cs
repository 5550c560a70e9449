/*
 * The state of the machine and the running program, for bug reports.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;

namespace Depiction.Utility
{
    /// <summary>
    /// Builds a plain-text block of machine and process facts, one fact per line, which
    /// BugFactory.SubmitBug places under "System:" at the end of each bug report description.
    /// </summary>
    public static class SystemStateGatherer
    {
        public static string GetSystemInformation()
        {
            // The current process gives two facts. Its working set is divided by 1024*1024 with
            // integer division, so 157,286,400 bytes shows as 150 MB. Its start time is subtracted
            // from DateTime.Now and shown as days.hours:minutes:seconds.
            var process = Process.GetCurrentProcess();
            return new StringBuilder()
                .AppendLine("Operating system: " + Environment.OSVersion.VersionString + (Environment.Is64BitOperatingSystem ? " (64 bit)" : " (32 bit)"))
                .AppendLine("Runtime: " + Environment.Version + (Environment.Is64BitProcess ? " (64 bit process)" : " (32 bit process)"))
                .AppendLine("Processors: " + Environment.ProcessorCount)
                .AppendLine("Memory in use: " + process.WorkingSet64 / (1024 * 1024) + " MB")
                .AppendLine("Culture: " + CultureInfo.CurrentCulture.Name + ", UI culture: " + CultureInfo.CurrentUICulture.Name)
                .AppendLine("Running for: " + (DateTime.Now - process.StartTime).ToString(@"d\.hh\:mm\:ss"))
                .ToString();
        }
    }
}
