/*
 * Ignores the source directory. It loads every prototype from the library into a new
 * PrototypeRepository and saves them all to the ElementTypes folder of toDirectory.
 */
using System.IO;
using Depiction.DomainModel.Factory;

namespace Cyrono.ImportFilters
{
    public class PopulatePrototypesWithAllAvailableDmlFiles : IImportAction
    {
        public void DoImportAction(string directory, string toDirectory)
        {
            string newDirectory = Path.Combine(toDirectory, "ElementTypes");

            var prototypes = new PrototypeRepository();

            prototypes.LoadAllPrototypesFromLibrary();

            prototypes.SavePrototypesToDirectory(newDirectory);
        } //DoImportAction
    } //PopulatePrototypesWithAllAvailableDmlFiles
} // namespace Cyrono.ImportFilters
