/*
 * Gives every path the program asks for a subfolder of one temp folder whose name carries a new
 * Guid, so two instances never share files. Each path property creates its subfolder on every
 * read, and Dispose deletes the whole tree.
 */
using System;
using System.IO;
using Depiction.API.Interface;

namespace Depiction.Tests
{
    /// <summary>
    /// The program's folders, all under one new temp folder, so tests never write into the user's own.
    /// </summary>
    public class TestFolder : IApplicationPathService, IDisposable
    {
        public TestFolder()
        {
            Root = Path.Combine(Path.GetTempPath(), "depiction-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(Root);
        }

        public string Root { get; private set; }

        /// <summary>
        /// Directory.CreateDirectory does nothing when the folder already exists, so reading a path
        /// property again is harmless.
        /// </summary>
        private string Sub(string name)
        {
            var path = Path.Combine(Root, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public string UserElementsDirectoryPath { get { return Sub("Elements"); } }
        public string UserInstalledAddinsDirectoryPath { get { return Sub("UserAddins"); } }
        public string AddinPipelinePath { get { return Sub("AddinPipeline"); } }
        public string UserInstalledAddinPipelinePath { get { return Sub("UserInstalledAddins"); } }
        public string ImagesDirectoryPath { get { return Sub("ElementIcons"); } }
        public string UserInteractionRulesDirectoryPath { get { return Sub("InteractionRules"); } }
        /// <summary>
        /// This is only a file name: unlike the folder properties, it creates nothing.
        /// </summary>
        public string UserInteractionRulesFileName { get { return "UserInteractions.xml"; } }
        public string TempFolderPath { get { return Sub("Temp"); } }
        public string DepictionElementPath { get { return Sub("StoryElements"); } }
        public string ReadOnlyAddInElementsPath { get { return Sub("ReadOnlyElements"); } }
        public string AppdataDirectoryPath { get { return Sub("AppData"); } }
        public string TempFolderRootPath { get { return Sub("TempRoot"); } }
        public string GetUserDataPath() { return Root; }
        /// <summary>
        /// Hands the directory back unchanged, with no check that it exists.
        /// </summary>
        public string TryThisDirectory(string directory) { return directory; }

        public void Dispose()
        {
            // The delete is recursive, so files the tests left in any subfolder go too.
            Directory.Delete(Root, true);
        }
    }
}
