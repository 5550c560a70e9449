/*
 * A sample depiction offered on the welcome screen.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Depiction.UI.Core.ValueObject
{
    public class SampleFile
    {
        public string Name { get; set; }
        public string FilePath { get; set; }

        /// <summary>
        /// The story files of the product in the directory, by name; none when it is missing.
        /// </summary>
        public static IList<SampleFile> FindSamples(string directory, string fileExtension)
        {
            if (!Directory.Exists(directory)) return new List<SampleFile>();
            return Directory.GetFiles(directory, "*" + fileExtension)
                .OrderBy(f => f)
                .Select(f => new SampleFile { Name = Path.GetFileNameWithoutExtension(f), FilePath = f })
                .ToList();
        }
    }
}
