/*
 * Publishes the current story to a web service in the background. Execute lays out a unique temp
 * folder, then a BackgroundWorker saves the story file off the calling thread. When the save ends,
 * the completed handler exports the web view through SaveForWebCommand, zips it into an .sfw
 * archive, and uploads both the story file and the archive with the credentials and metadata set
 * on the properties. The temp folder is deleted and PublishCompleted is raised however it ends,
 * and SaveWasSuccessful decides whether a failure notice is sent.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.WebService;
using Depiction.UI.Core;
using System.ServiceModel;
using DomainAccess = Depiction.DomainModel.DomainAccess;

namespace Depiction.ViewModel.Commands
{
    class PublishToWebCommand : AbstractBaseCommand
    {
        private readonly BackgroundWorker bgWorker = new BackgroundWorker();
        /// <summary>
        /// Unique per run, and everything the publish writes lives under it, so one recursive
        /// delete in the completed handler removes it all.
        /// </summary>
        private string tempPath;
        private string saveDepictionFileName;
        private string saveForWebFolder;
        private string saveForWebZipPath;

        public string Title
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public string Username
        {
            get;
            set;
        }

        public string Password
        {
            get;
            set;
        }

        public IList<string> Tags
        {
            get;
            set;
        }

        public string Filename
        {
            get;
            set;
        }

        /// <summary>
        /// Starts as success and the worker resets it to success. The completed handler overwrites
        /// it with a failure on error, cancellation or an exception other than FaultException, and
        /// then reads it to decide on the failure notice.
        /// </summary>
        public CommandResult SaveWasSuccessful = new CommandResult(true);

        protected override CommandResult Execute()
        {
            try
            {
                // Example: with CurrentStoryName "Flood.dpn" the story is saved to
                // <temp>/<guid>/Flood.dpn and the archive becomes <temp>/<guid>/Flood.sfw, while
                // the web export goes into a second GUID subfolder. The fallback names are used
                // when no story name is set.
                tempPath = Path.Combine(DepictionAccess.ApplicationPathService.TempFolderPath,
                                                   Guid.NewGuid().ToString());
                Directory.CreateDirectory(tempPath);

                saveDepictionFileName = Path.Combine(tempPath,
                                                                   Path.GetFileName(CommonData.Story.CurrentStoryName ?? "saveForWebTempStoryName.dpn"));

                saveForWebFolder = Path.Combine(tempPath, Guid.NewGuid().ToString());
                Directory.CreateDirectory(saveForWebFolder);

                // The archive sits beside the export folder rather than inside it, so zipping that
                // folder recursively never picks up the archive itself.
                saveForWebZipPath = Path.Combine(tempPath,
                                                               Path.GetFileNameWithoutExtension(
                                                                   CommonData.Story.CurrentStoryName ?? "saveForWebTempStoryName") + ".sfw");

                bgWorker.DoWork += bgWorker_DoWork;
                bgWorker.WorkerReportsProgress = true;
                bgWorker.WorkerSupportsCancellation = true;
                bgWorker.RunWorkerCompleted += BgWorkerRunWorkerCompleted;
                bgWorker.ProgressChanged += BgWorkerProgressChanged;
                StartSaveInBackground();
                // Returns before the save is done; the real outcome arrives later through
                // SaveWasSuccessful and PublishCompleted.
                return null;
            }
            catch
            {
                // Only failures while creating the folders or starting the worker reach here; they
                // mark the result as failed and propagate to the caller.
                SaveWasSuccessful = new CommandResult(false);
                throw;
            }
        }

        private void StartSaveInBackground()
        {
            bgWorker.RunWorkerAsync();
        }

        private static void BgWorkerProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>Raised once the publishing has ended, uploaded or not.</summary>
        public event Action PublishCompleted;

        private void BgWorkerRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // A save error or cancellation skips the export and upload. e.Cancelled can only
                // be true if the save call sets e.Cancel, since DoWork itself never does.
                if (e.Error != null)
                {
                    SaveWasSuccessful = new CommandResult(false, e.Error.Message);
                }
                else if (e.Cancelled)
                {
                    SaveWasSuccessful = new CommandResult(false, string.Format("Canceled save"));
                }
                else
                {
                    DoSaveForWeb();
                }
            }
            catch (Exception ex)
            {
                SaveWasSuccessful = new CommandResult(false, ex.Message);
            }
            finally
            {
                // Runs after success or failure alike, removing the saved story, export folder and
                // archive. A FaultException from the upload is already notified in DoSaveForWeb
                // and leaves SaveWasSuccessful true, so it is not reported a second time here.
                Directory.Delete(tempPath, true);
                if (!SaveWasSuccessful.Succeeded)
                    CommonData.depictionAccessInternalHandle.NotificationService.SendNotification(string.Format("Could not publish to web: {0}", SaveWasSuccessful.Exception.Message));
                if (PublishCompleted != null) PublishCompleted();
            }
        }

        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            SaveWasSuccessful = new CommandResult(true);

            var backgroundWorker = sender as BackgroundWorker;
            DomainAccess.DepictionPersistence.SaveDepictionToFile(DomainAccess.VisualData, CommonData.Story, DomainAccess.Router.ElementRulePairs, saveDepictionFileName, backgroundWorker, e);
        }

        private void DoSaveForWeb()
        {
            var saveForWebCommand = new SaveForWebCommand { SaveToWebFolder = saveForWebFolder };
            saveForWebCommand.ExecuteCommand();

            var fastZip = new ICSharpCode.SharpZipLib.Zip.FastZip
            {
                CreateEmptyDirectories = true,
                RestoreDateTimeOnExtract = true,
                RestoreAttributesOnExtract = true,
            };
            if (!string.IsNullOrEmpty(UIAccess.Product.FilePassword))
            {
                fastZip.Password = UIAccess.Product.FilePassword;
            }
            fastZip.CreateZip(saveForWebZipPath, saveForWebFolder, true, "");


            try
            {
                // Both the saved story file and the zipped export are uploaded. Any exception
                // other than FaultException propagates to the completed handler, which records it
                // as a failure.
                WebServiceFacade.DoPublishToWeb(Username, Password, Title, Description, Filename,
                                            Tags.ToArray(),
                                            saveDepictionFileName, saveForWebZipPath);
                CommonData.depictionAccessInternalHandle.NotificationService.SendNotification(string.Format("Successfully published the depiction titled {0} to the web.", Title));
            }catch (FaultException ex)
            {
                CommonData.depictionAccessInternalHandle.NotificationService.SendNotification(string.Format("Could not publish to web: {0}", ex.Message));
            }
        }
    }
}
