/*
 * Lets the user pick a story file and loads it, first optionally offering to save the current
 * story. With askForSave set, opening waits for AskForAndDoSaveCommand's callback and goes ahead
 * unless the save failed or the user chose Cancel. OpenStory shows the file browser, accepts the
 * product's own extension directly and the base product's extension only after a warning, rejects
 * others, then starts a background LoadStoryCommand. Every outcome that ends before loading
 * reports failure with MessageBoxResult.Cancel through StoryLoadDone; a load that starts reports
 * its result there.
 */
using System;
using System.Reflection;
using System.Windows;
using System.IO;
using Depiction.VisualModel.UtilityMessageBox;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core;
using Depiction.UI.Core.Product;
using Depiction.Resources;
using Depiction.VisualModel.Entity;

namespace Depiction.VisualModel.Command.ApplicationCommands
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class LoadStoryDialogCommand : BaseModalCommand
    {
        /// <summary>
        /// Two filters, the product's own files first and selected, then all files; with a
        /// FileExtension of ".xyz" the first is "ProductName Files (.xyz)" with the wildcard
        /// "*.xyz".
        /// </summary>
        private static readonly FileFilter[] fileOpenDialogFilterString =
            new[]{new FileFilter
              {
                  Description = String.Format("{0} Files ({1})", UIAccess.Product.ProductName, UIAccess.Product.FileExtension),
                  Wildcard = String.Format("*{0}", UIAccess.Product.FileExtension),
                  Selected = true
              },
              new FileFilter
              {
                  Description = "All Files (*.*)",
                  Wildcard = "*.*"
              }};

        private readonly bool askForSave;

        private LoadStoryCommand loadStoryCommand;

        public event Action<CommandResult> StoryLoadDone;

        public LoadStoryDialogCommand(bool promptSave)
        {
            askForSave = promptSave;
        }

        protected override CommandResult Execute()
        {
            if (askForSave)
            {
                var saveCommand = new AskForAndDoSaveCommand(StringConstants.WouldYouLikeToSaveStoryBeforeOpen);
                saveCommand.StorySaveCommandDone += SaveStoryDone;
                saveCommand.ExecuteCommand();
            }
            else
            {
                OpenStory();
            }
            return null;
        }

        /// <summary>
        /// A successful result still stops the open when it carries MessageBoxResult.Cancel; a
        /// result from No or from a completed save goes ahead.
        /// </summary>
        private void SaveStoryDone(CommandResult saveResult)
        {
            var canGoAhead = saveResult.Succeeded;
            if (saveResult.ReturnableResult is MessageBoxResult)
            {
                var result = (MessageBoxResult)saveResult.ReturnableResult;
                if (result.Equals(MessageBoxResult.Cancel))
                    canGoAhead = false;
            }
            if (canGoAhead)
            {
              OpenStory();
            }
        }

        private void OpenStory()
        {
            // The busy cursor is held off while the file browser is open; the finally block
            // releases it even on an early return.
            AbstractBaseCommand.BusyCursorManager.ForceNotBusy();
            string toLoadFile;
            try
            {
                string directoryToOpenTo = VisualModel.Properties.Settings.Default.LastSaveOpenDirectory;
                // Falls back to the user's Personal folder when no directory has been remembered
                // or the remembered one no longer exists.
                if (String.IsNullOrEmpty(directoryToOpenTo) || !Directory.Exists(directoryToOpenTo))
                {
                    directoryToOpenTo = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                toLoadFile = DepictionAccess.FileBrowser.ChooseFile(directoryToOpenTo, fileOpenDialogFilterString);
                if (string.IsNullOrEmpty(toLoadFile))
                {
                    DoNotLoadThisFile();
                    return;
                }
                if (!Path.HasExtension(toLoadFile))
                {
                    DepictionAccess.NotificationService.SendNotification("Cannot open this type of file.");
                    DoNotLoadThisFile();
                    return;
                }
                string fileExtension = Path.GetExtension(toLoadFile);
                
                // The product's own extension goes straight on to load. The comparison ignores
                // case, and when the product's own extension matches the base product's, this
                // branch catches it first and no warning is shown.
                if (fileExtension.Equals(UIAccess.Product.FileExtension, StringComparison.InvariantCultureIgnoreCase))
                {

                }
                else if (fileExtension.Equals(new DepictionProduct().FileExtension, StringComparison.InvariantCultureIgnoreCase))
                {
                    var confirmer = new Confirmer();
                    var warningAccepted = confirmer.Confirm(
                        String.Format("Opening file created by {0}", new DepictionProduct().ProductName),
                        String.Format("This file was created by {0}, not {2}. You may open it, but will only be able to save it as a {1} file readable only by {2}; it will NOT be readable by {0}.\n\nDo you wish to continue?", new DepictionProduct().ProductName, UIAccess.Product.StoryName, UIAccess.Product.ProductName));
                    if (!warningAccepted)
                    {
                        DoNotLoadThisFile();
                        return;
                    }
                }
                else
                {
                    DepictionAccess.NotificationService.SendNotification("Cannot open this type of file.");
                    DoNotLoadThisFile();
                    return;
                }

                // The chosen file's folder is saved as the next starting directory only after the
                // file has been accepted.
                VisualModel.Properties.Settings.Default.LastSaveOpenDirectory = Path.GetDirectoryName(toLoadFile);
                VisualModel.Properties.Settings.Default.Save();
            }
            finally
            {
                AbstractBaseCommand.BusyCursorManager.ReleaseNotBusy();
            }
            // The true argument runs the load on a BackgroundWorker behind the busy window.
            loadStoryCommand = new LoadStoryCommand(toLoadFile, true);
            loadStoryCommand.StoryLoadDoneEvent += loadStoryCommand_StoryLoadDoneEvent;
            loadStoryCommand.ExecuteCommand(true);
        }

        /// <summary>
        /// Reports a failed result carrying MessageBoxResult.Cancel for every way of declining to
        /// load.
        /// </summary>
        private void DoNotLoadThisFile()
        {
            var result = new CommandResult(false, MessageBoxResult.Cancel);
            if (StoryLoadDone != null)
                StoryLoadDone(result);
        }

        void loadStoryCommand_StoryLoadDoneEvent(CommandResult loadResult)
        {
            if (StoryLoadDone != null)
                StoryLoadDone(loadResult);
        }
    }
}
