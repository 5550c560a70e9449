/*
 * Stand-in for the BugzScout client, which sends bug reports to a FogBugz server (not served, and
 * no server here). It files each report instead as a text file in the folder it is given: a new
 * file for a new title, the report appended as another occurrence when the title was filed before.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace BugzScoutDotNet
{
    public class BugzScout
    {
        private readonly string folder;
        private readonly string project;
        private readonly string area;

        public BugzScout(string folder, string project, string area)
        {
            this.folder = folder;
            this.project = project;
            this.area = area;
        }

        /// <returns>The file the report was filed in.</returns>
        public string SubmitBug(string title, string description, string email)
        {
            Directory.CreateDirectory(folder);
            var name = new string(title.Take(60).Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
            var file = Path.Combine(folder, name + ".txt");
            var report = new StringBuilder();
            if (!File.Exists(file))
                report.AppendLine("Title: " + title).AppendLine("Project: " + project).AppendLine("Area: " + area);
            report.AppendLine("--- Occurrence " + DateTime.UtcNow.ToString("o"))
                  .AppendLine("From: " + email)
                  .AppendLine(description);
            File.AppendAllText(file, report.ToString());
            return file;
        }
    }
}
