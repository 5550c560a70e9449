/*
 * Folder copy and removal for the element, icon and story folders.
 */
using System.IO;

namespace Depiction.Utility
{
    public static class FileSystemHelper
    {
        /// <summary>
        /// Copies every file and sub folder of fromDirectory into toDirectory, creating it. A source
        /// folder that does not exist copies nothing.
        /// </summary>
        public static void CopyDirectory(string fromDirectory, string toDirectory, bool overwrite)
        {
            if (!Directory.Exists(fromDirectory))
                return;
            Directory.CreateDirectory(toDirectory);
            foreach (var file in Directory.GetFiles(fromDirectory))
            {
                var target = Path.Combine(toDirectory, Path.GetFileName(file));
                if (overwrite || !File.Exists(target))
                    File.Copy(file, target, overwrite);
            }
            foreach (var directory in Directory.GetDirectories(fromDirectory))
                CopyDirectory(directory, Path.Combine(toDirectory, Path.GetFileName(directory)), overwrite);
        }

        /// <summary>
        /// Deletes the folder with all it holds, clearing read-only flags on the way.
        /// </summary>
        public static void RecursivelyDeleteDirectory(string directory)
        {
            if (!Directory.Exists(directory))
                return;
            foreach (var file in Directory.GetFiles(directory))
            {
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
            foreach (var subDirectory in Directory.GetDirectories(directory))
                RecursivelyDeleteDirectory(subDirectory);
            Directory.Delete(directory, false);
        }
    }
}
