/*
 * Makes fromDirectory a copy of toDirectory, reversing the direction of the forward copy.
 */
using Depiction.Utility;

namespace Cyrono.ImportFilters
{
    public class ReverseCopyEntireDpnTreeImportAction : IImportAction
    {
        public void DoImportAction(string fromDirectory, string toDirectory)
        {
            // Deleting first means no file that exists only in fromDirectory survives the copy.
            FileSystemHelper.RecursivelyDeleteDirectory(fromDirectory);
            FileSystemHelper.CopyDirectory(toDirectory, fromDirectory, true);
        }
    } // class ReverseCopyEntireDpnTreeImportAction
} // namespace Cyrono.ImportFilters
