/*
 * Contract for one upgrade step from a source directory to a target directory.
 */
namespace Cyrono.ImportFilters
{
    public interface IImportAction
    {
        void DoImportAction(string directory, string toDirectory);
    }
}
