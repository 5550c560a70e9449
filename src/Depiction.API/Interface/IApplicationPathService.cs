/*
 * Gives the rest of the application one place to read every folder and file path it needs, from
 * user elements and add-ins to interaction rules, images, temporary and application-data roots.
 * All the properties are get-only, so a caller cannot redirect them through this interface.
 */
namespace Depiction.API.Interface {
    public interface IApplicationPathService
    {
        string UserElementsDirectoryPath { get; }
        string UserInstalledAddinsDirectoryPath { get; }
        string AddinPipelinePath { get; }
        string UserInstalledAddinPipelinePath { get; }
        string ImagesDirectoryPath { get;  }
        string UserInteractionRulesDirectoryPath { get;  }
        string UserInteractionRulesFileName { get; }
        string TempFolderPath { get; }
        string DepictionElementPath { get; }
        string ReadOnlyAddInElementsPath { get; }
        string AppdataDirectoryPath { get; }
        string TempFolderRootPath { get; }

        string GetUserDataPath();
        string TryThisDirectory(string directory);
    }
}
