/*
 * Copies the files the program ships as embedded resources (named "Depiction.Resources.<file>",
 * such as the element definitions) into a folder of the user's, and the files of the published
 * web viewer, which Depiction.Resources holds.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Depiction.Resources
{
    public static class DefaultResourceCopier
    {
        private const string ResourcePrefix = "Depiction.Resources.";

        /// <summary>
        /// Writes every shipped file with the extension into the directory; an existing file is
        /// replaced only with overwrite.
        /// </summary>
        public static void CopyResourcesToDirectory(string directory, string extension, bool overwrite)
        {
            var assembly = typeof(DefaultResourceCopier).Assembly;
            Directory.CreateDirectory(directory);
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.StartsWith(ResourcePrefix) && n.EndsWith("." + extension)))
            {
                var target = Path.Combine(directory, name.Substring(ResourcePrefix.Length));
                if (!overwrite && File.Exists(target)) continue;
                using (var resource = assembly.GetManifestResourceStream(name))
                using (var file = File.Create(target))
                    resource.CopyTo(file);
            }
        }

        /// <summary>
        /// Writes each named resource of Depiction.Resources into the directory under its file
        /// name; a resource the program was built without is an error.
        /// </summary>
        public static void CopySpecificResourcesToDirectory(Dictionary<string, string> resourceToFileName, string directory)
        {
            var assembly = typeof(StringConstants).Assembly;
            Directory.CreateDirectory(directory);
            foreach (var pair in resourceToFileName)
            {
                using (var resource = assembly.GetManifestResourceStream(pair.Key))
                {
                    if (resource == null) throw new FileNotFoundException("This program was built without " + pair.Key, pair.Value);
                    using (var file = File.Create(Path.Combine(directory, pair.Value)))
                        resource.CopyTo(file);
                }
            }
        }
    }
}
