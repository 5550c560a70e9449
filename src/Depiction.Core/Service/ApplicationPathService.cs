using System;
using System.IO;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.UI.Core;

namespace Depiction.Core.Service
{
    public class ApplicationPathService : IApplicationPathService
    {
        private string tempFolderPath;

        /// <summary>
        /// Ensures the path exists. Path is not checked for correctness.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The path</returns>
        private string EnsurePath(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        #region IApplicationPathService Members

        /// <summary>
        /// Gets the path to the user Elements folder.
        /// The elements folder contains the user depn files for addins already installed
        /// </summary>
        /// <value>The path to the user Elements folder.</value>
        public string UserElementsDirectoryPath
        {
            get { return EnsurePath(Path.Combine(GetUserDataPath(), "Elements")); }
        }

        /// <summary>
        /// Gets the path to the folder where user compiled add-in assemblies are located
        /// </summary>
        public string UserInstalledAddinsDirectoryPath
        {
            get { return EnsurePath(Path.Combine(GetUserDataPath(), "UserAddins")); }
        }

        /// <summary>
        /// Proposed target for AddinPipeline root directory.
        /// </summary>
        public string AddinPipelinePath
        {
            get { return EnsurePath(Path.Combine(GetUserDataPath(), "AddinPipeline")); }
        }

        /// <summary>
        /// Gets the path to the folder where user compiled add-in assemblies are located
        /// </summary>
        public string UserInstalledAddinPipelinePath
        {
            get { return EnsurePath(Path.Combine(AddinPipelinePath, Path.Combine("Addins", "UserInstalledAddins"))); }
        }

        /// <summary>
        ///Contains .png files used for element icons.
        /// </summary>
        public string ImagesDirectoryPath
        {
            get { return EnsurePath(Path.Combine(GetUserDataPath(), "ElementIcons")); }
        }

        /// <summary>
        /// Gets the directory path used to store the user's interaction rules.
        /// </summary>
        public string UserInteractionRulesDirectoryPath
        {
            get { return EnsurePath(Path.Combine(GetUserDataPath(), "InteractionRules")); }
        }

        /// <summary>
        /// Gets the file name of the user's interaction rules file.
        /// </summary>
        public string UserInteractionRulesFileName
        {
            get { return "UserInteractions.xml"; }
        }

        /// <summary>
        /// Gets the temp folder path for the entire user.
        /// It a folder used to for files created by Depiction.
        /// e.g, C: \Documents and Settings\this_user\Temp\Depiction
        /// </summary>
        public string TempFolderRootPath
        {
            get { return EnsurePath(Path.Combine(Path.GetTempPath(), UIAccess.Product.DirectoryNameForCompany)); }
        }

        /// <summary>
        /// Gets the path to a temporary folder unique to this user and this run of Depiction.
        /// C: \Documents and Settings\[username]\Local Settings\Temp\Depiction\621bc3d6-79c7-4b8f-ad4b-8bce5f786d6c
        /// </summary>
        public string TempFolderPath
        {
            get
            {
                if (string.IsNullOrEmpty(tempFolderPath))
                {
                    try
                    {
                        tempFolderPath = Path.Combine(TempFolderRootPath, Guid.NewGuid().ToString());
                    }
                    catch (Exception ex)
                    {
                        DepictionAccess.NotificationService.WriteToLog("Unable to get Temporary folder path", ex);
                        return null;
                    }
                }

                if (!Directory.Exists(tempFolderPath))
                {
                    Directory.CreateDirectory(tempFolderPath);
                }

                return tempFolderPath;
            }
        }

        /// <summary>
        /// Path for deserializing Elements on demand
        /// </summary>
        public string DepictionElementPath
        {
            get { return EnsurePath(Path.Combine(TempFolderPath, "Elements")); }
        }

        /// <summary>
        /// Gets the appdata directory path, a folder named after the company inside the user data path.
        /// </summary>
        public string AppdataDirectoryPath
        {
            get { return EnsurePath(Path.Combine(GetUserDataPath(), UIAccess.Product.DirectoryNameForCompany)); }
        }

        /// <summary>
        /// May be used to get a path to a folder that will always be protected from writes by non-administrators
        /// </summary>
        public string ReadOnlyAddInElementsPath
        {
            get
            {
                return
                    Path.Combine(Path.Combine(
                                     Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles),
                                     UIAccess.Product.DirectoryNameForCompany), "Elements");
            }
        }

        #endregion

        /// <summary>
        /// Example path:
        /// "C:\Documents and Settings\username\Local Settings\Application Data\Depiction"
        /// </summary>
        /// <returns></returns>
        public string GetUserDataPath()
        {
            return
                EnsurePath(Path.Combine(
                               Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                               UIAccess.Product.DirectoryNameForCompany));
        }

        /// <summary>
        /// Tries to create the directory incase it doesn't exist.  Returns null if directory can't be used.
        /// </summary>
        /// <param name="directory">Directory the caller would like to use.</param>
        /// <returns>A path if it is available, otherwise null.</returns>
        public string TryThisDirectory(string directory)
        {
            if (string.IsNullOrEmpty(directory))
                return null;

            if (!Directory.Exists(directory))
            {
                try
                {
                    Directory.CreateDirectory(directory);
                }
                catch
                {
                    return null;
                }
            }

            return directory;
        }
    }
}
