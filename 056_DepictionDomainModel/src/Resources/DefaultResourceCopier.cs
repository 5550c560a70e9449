/*
 * Copies the files the program ships as embedded resources (named "Depiction.Resources.<file>",
 * such as the element definitions) into a folder of the user's.
 */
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
    }
}
