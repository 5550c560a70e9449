/*
 * Checks FileSystemHelper on an add-in element folder. CopyDirectory merges the folder, subfolders
 * included, into the run's element folder. It replaces an existing file only when its last
 * argument is true, and accepts a missing source without error. RecursivelyDeleteDirectory then
 * removes the whole tree, even with a read-only file inside.
 */
using System.IO;
using Depiction.Utility;
using Xunit;

namespace Depiction.Tests
{
    public class FileSystemHelperTests
    {
        [Fact]
        public void AddinElementTypesJoinTheRunsElementFolderAndTheFolderGoesAwayWhole()
        {
            using (var folder = new TestFolder())
            {
                var addinElements = folder.ReadOnlyAddInElementsPath;
                File.WriteAllText(Path.Combine(addinElements, "Addin.Plugin.Sensor.dml"), "new");
                Directory.CreateDirectory(Path.Combine(addinElements, "Icons"));
                File.WriteAllText(Path.Combine(addinElements, "Icons", "sensor.png"), "png");
                File.WriteAllText(Path.Combine(folder.DepictionElementPath, "Addin.Plugin.Sensor.dml"), "old");

                FileSystemHelper.CopyDirectory(addinElements, folder.DepictionElementPath, false);
                // With overwrite off, the existing "old" file survives the copy.
                Assert.Equal("old", File.ReadAllText(Path.Combine(folder.DepictionElementPath, "Addin.Plugin.Sensor.dml")));
                FileSystemHelper.CopyDirectory(addinElements, folder.DepictionElementPath, true);
                Assert.Equal("new", File.ReadAllText(Path.Combine(folder.DepictionElementPath, "Addin.Plugin.Sensor.dml")));
                // The Icons subfolder is copied as well.
                Assert.Equal("png", File.ReadAllText(Path.Combine(folder.DepictionElementPath, "Icons", "sensor.png")));
                // A source folder that does not exist must not throw.
                FileSystemHelper.CopyDirectory(Path.Combine(folder.Root, "missing"), folder.DepictionElementPath, true);

                // The read-only file must not stop the whole folder from being deleted.
                File.SetAttributes(Path.Combine(addinElements, "Icons", "sensor.png"), FileAttributes.ReadOnly);
                FileSystemHelper.RecursivelyDeleteDirectory(addinElements);
                Assert.False(Directory.Exists(addinElements));
            }
        }
    }
}
