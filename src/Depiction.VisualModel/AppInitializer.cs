using Depiction.Core;

namespace Depiction.VisualModel
{
    /// <summary>
    /// Start-up work on the first (empty) story once its prototype repository exists: the element
    /// types of the program and of the user's library are loaded, so the toolbar and the add-content
    /// panel offer them before any story is opened.
    /// </summary>
    public static class AppInitializer
    {
        public static void Initialize()
        {
            CommonData.Story.PrototypeRepository.LoadAllPrototypesFromLibrary();
        }
    }
}
