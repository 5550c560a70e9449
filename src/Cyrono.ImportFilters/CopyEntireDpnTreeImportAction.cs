/*
 * Copies the whole directory tree from fromDirectory into toDirectory through
 * FileSystemHelper.CopyDirectory, passing true as its third argument.
 */
using Depiction.Utility;

namespace Cyrono.ImportFilters
{
    public class CopyEntireDpnTreeImportAction : IImportAction
    {
        public void DoImportAction(string fromDirectory, string toDirectory)
        {
            FileSystemHelper.CopyDirectory(fromDirectory, toDirectory, true);
        } // DoImportAction
    } // class CopyEntireDpnTreeImportAction
} // namespace Cyrono.ImportFilters
