/*
 * Saves the current story either to a file the user picks or to the file it already has, writing
 * through a temporary file on a background worker while a modal busy window is shown. Execute
 * resolves the target path, fixes its extension and probes for write access, then wires up the
 * worker and window handlers and starts the save. When the worker ends, RunWorkerCompleted copies
 * the temporary file over the target on success, updates the story name, title and NeedSaving
 * flag, deletes the temporary file and closes the window. The outcome is stored in
 * saveWasSuccessful and raised through StorySaveDoneEvent.
 */
using System.Reflection;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.UI.Core;
using Depiction.UI.Core.Product;
using Depiction.DomainModel;
using Depiction.DomainModel.Entity;
using Depiction.UIElements;
using Depiction.UIElements.Dialog;
using Depiction.VisualModel.Properties;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;

namespace Depiction.VisualModel.Command.ApplicationCommands
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class SaveStoryCommand : AbstractBaseCommand
    {
        readonly bool isSaveAs;
        string saveFileName;
        string tempFileName;
        readonly DepictionBusyWindow waitingWindow = new DepictionBusyWindow();
        readonly BackgroundWorker bgWorker = new BackgroundWorker();
        /// <summary>
        /// Holds the latest outcome and is overwritten on each path, so read it only after
        /// StorySaveDoneEvent has been raised.
        /// </summary>
        public CommandResult saveWasSuccessful = new CommandResult(true);
        
        /// <summary>
        /// The first filter, selected by default, matches the current product's extension; the
        /// second lets any file be picked, which is why Execute later appends or replaces the
        /// extension.
        /// </summary>
        private static readonly FileFilter[] fileSaveDialogFilterString =
        {
            new FileFilter{Description = String.Format("{0} Files ({1})", UIAccess.Product.ProductName, UIAccess.Product.FileExtension), Wildcard = String.Format("*{0}", UIAccess.Product.FileExtension), Selected = true},
            new FileFilter{Description = "All Files (*.*)", Wildcard = "*.*"}
        };

        /// <summary>
        /// Raised with the final result, including the early exits for no path, a read-only file or
        /// a file that cannot be opened; with no subscriber, RunWorkerCompleted shows failures as a
        /// dialog instead.
        /// </summary>
        public event Action<CommandResult> StorySaveDoneEvent;

        public SaveStoryCommand(bool isSaveAsCommand)
        {
            isSaveAs = isSaveAsCommand;

            // For story validation purposes, the story might not have a name but an extension set.
            if (string.IsNullOrEmpty(CommonData.Story.CurrentStoryName))
            {
                // A story with no name has no file to write back to, so a plain save becomes Save
                // As.
                isSaveAs = true;
            }

            if (!isSaveAs)
            {
                // Left null on Save As, which is what makes Execute open the file dialog.
                saveFileName = CommonData.Story.CurrentStoryName;
            }
        }


        protected override CommandResult Execute()
        {
            try
            {
                if (string.IsNullOrEmpty(saveFileName))
                {
                    // Starts the dialog in the last used directory, falling back to the user's
                    // Personal folder when TryThisDirectory returns null.
                    var basePath = DepictionAccess.ApplicationPathService.TryThisDirectory(Settings.Default.LastSaveOpenDirectory);
                    if (basePath == null)
                    {
                        basePath = DepictionAccess.ApplicationPathService.TryThisDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
                    }
                    
                    saveFileName = DepictionAccess.FileBrowser.GetSaveFileName(basePath, fileSaveDialogFilterString);

                    // Enforce an extra length limit for stories
                    while (!String.IsNullOrEmpty(saveFileName) && saveFileName.Length > 245)
                    {
                        if (saveFileName.Length > 245)
                            DepictionAccess.NotificationService.SendNotificationDialog(
                               string.Format("The path plus file name for your {1} file must be less than 245 characters long. The file path you chose is: {0}",
                                             saveFileName, UIAccess.Product.StoryName));
                        // Keeps prompting until the path is at most 245 characters or the user
                        // cancels, which yields an empty name and ends the loop.
                        saveFileName = DepictionAccess.FileBrowser.GetSaveFileName(basePath, fileSaveDialogFilterString);
                    }

                    if (string.IsNullOrEmpty(saveFileName))
                    {
                        saveWasSuccessful = new CommandResult(false, string.Format("Save {0} dialog failed to return a file path.", UIAccess.Product.StoryName));
                        if (StorySaveDoneEvent != null)
                            StorySaveDoneEvent(saveWasSuccessful);
                        // Returns null rather than a result; the failure reaches callers through
                        // StorySaveDoneEvent.
                        return null;
                    }
                }
                var path = Path.GetDirectoryName(saveFileName);
                if (!String.IsNullOrEmpty(path))
                {
                    Settings.Default.LastSaveOpenDirectory = path;
                    Settings.Default.Save();
                }

                string fileExtension = Path.GetExtension(saveFileName);
                // Extension check, case-insensitive: a name already ending in the current
                // product's extension is kept, one ending in the default product's extension has
                // it swapped, and anything else gets the current extension appended, so "plan.txt"
                // becomes "plan.txt" plus the product extension.
                if (!fileExtension.Equals(UIAccess.Product.FileExtension, StringComparison.InvariantCultureIgnoreCase))
                {
                    if (fileExtension.Equals(new DepictionProduct().FileExtension, StringComparison.InvariantCultureIgnoreCase))
                        saveFileName = String.Format("{0}{1}", Path.Combine(Path.GetDirectoryName(saveFileName), Path.GetFileNameWithoutExtension(saveFileName)), UIAccess.Product.FileExtension);
                    else
                        saveFileName += UIAccess.Product.FileExtension;
                }

                // Check for permission before saving the file.
                FileStream fs = null;
                if (File.Exists(saveFileName))
                {
                    FileAttributes attributes = File.GetAttributes(saveFileName);
                    // A read-only target ends the save as a failure before any temporary file or
                    // background work is set up.
                    if ((attributes & FileAttributes.ReadOnly) != 0)
                    {
                        CommonData.depictionAccessInternalHandle.NotificationService.
                            SendNotificationDialog(string.Format("Cannot save to \"{0}\". It is a read-only file.<br/><br/>Please change it to be writable, or use \"Save as\" to save to a different file.", saveFileName),
                                                                 string.Format("Cannot save {0}", UIAccess.Product.StoryName));
                        saveWasSuccessful = new CommandResult(false);
                        if (StorySaveDoneEvent != null)
                            StorySaveDoneEvent(saveWasSuccessful);
                        return saveWasSuccessful;
                    }
                }
                try
                {
                    try
                    {
                        // Opening for write is only a permission probe: OpenOrCreate creates an
                        // empty file if none exists, and the finally block closes the stream
                        // before the real save starts.
                        fs = new FileStream(saveFileName, FileMode.OpenOrCreate, FileAccess.Write);
                    }
                    catch (Exception)
                    {
                        CommonData.depictionAccessInternalHandle.NotificationService.
                            SendNotificationDialog(string.Format("Cannot save to \"{0}\".<br/><br/>Please use \"Save as\" to save to a different file.", saveFileName),
                                                                 string.Format("Cannot save {0}", UIAccess.Product.StoryName));
                        saveWasSuccessful = new CommandResult(false);
                        if (StorySaveDoneEvent != null)
                            StorySaveDoneEvent(saveWasSuccessful);
                        return saveWasSuccessful;
                    }
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }

                
                // need to write to a file that isn't the file we want to overwrite yet, since we may get cancelled. 
                // we add the story name then copy over the existing file.
                tempFileName = Path.GetTempFileName();

                ((DepictionMainWindow)VisualAccess.DepictionWindow).DisableMainWindowRoot();

                // Handlers are attached only after every early exit, once the main window has been
                // disabled; RunWorkerCompleted enables it again.
                bgWorker.DoWork += bgWorker_DoWork;
                // Both flags must be on before RunWorkerAsync, or ReportProgress and CancelAsync
                // throw InvalidOperationException.
                bgWorker.WorkerReportsProgress = true;
                bgWorker.WorkerSupportsCancellation = true;

                bgWorker.RunWorkerCompleted += bgWorker_RunWorkerCompleted;
                bgWorker.ProgressChanged += bgWorker_ProgressChanged;

                waitingWindow.CancelButton.Click += CancelButton_Click;

                StartSaveInBackground();
                // Reached only after the busy window closes, because ShowDialog blocks; the real
                // result arrives through the event.
                return null;
            }
            catch (Exception ex)
            {
                // Unexpected errors are reported, recorded as a failure and rethrown;
                // StorySaveDoneEvent is not raised on this path.
                DepictionAccess.NotificationService.SendNotification(
                    string.Format("Could not save this {1}.\n\nInternal error was: {0}",
                                  ExceptionHandler.MessageFromExceptionAndInnerException(ex), UIAccess.Product.StoryName));
                saveWasSuccessful = new CommandResult(false);
                throw;
            }
        }

        void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // While the worker runs, Cancel only requests cancellation and is disabled so it is
            // not sent twice, and the window later closes from RunWorkerCompleted; once the worker
            // has finished, the button just closes the window.
            if (bgWorker.IsBusy)
            {
                bgWorker.CancelAsync();
                waitingWindow.CancelButton.IsEnabled = false;
            }
            else
            {
                waitingWindow.Close();
            }
        }

        private void StartSaveInBackground()
        {
            waitingWindow.Owner = VisualAccess.DepictionWindow;
            waitingWindow.Title = string.Format("Saving {0}", saveFileName);
            waitingWindow.Caption = string.Format("Please wait while your {0} is saved.",UIAccess.Product.StoryName);
            // The worker starts before ShowDialog, which blocks until RunWorkerCompleted closes
            // the window; the dialog's message loop delivers the worker's progress and completion
            // events on this UI thread.
            bgWorker.RunWorkerAsync();
            waitingWindow.ShowDialog();
        }

        void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            waitingWindow.BusyProgressBar.Value = e.ProgressPercentage;
            waitingWindow.Caption = e.UserState as String;
        }

        void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            String title = String.Format("Save Error");

            ((DepictionMainWindow)VisualAccess.DepictionWindow).EnableMainWindowRoot();

            // An error from DoWork takes precedence, then cancellation; only a clean finish with
            // saveWasSuccessful still true copies the file.
            if (e.Error != null)
            {
                saveWasSuccessful = new CommandResult(false, e.Error.Message);
            }
            else if (e.Cancelled)
            {
                title = "Save Canceled";
                saveWasSuccessful = new CommandResult(false, string.Format("Canceled save of {0}", saveFileName));
            }
            else
            {
                if (saveWasSuccessful.Succeeded)
                {
                    try
                    {
                        // The target is overwritten only at this point, so a cancelled or failed
                        // save leaves the previous file untouched.
                        File.Copy(tempFileName, saveFileName, true);
                        CommonData.Story.CurrentStoryName = saveFileName;
                        VisualAccess.DepictionWindow.Title = string.Format("{0} : {1}", DomainAccess.DepictionWithVersion,
                                                                         Path.GetFileNameWithoutExtension(saveFileName));
                        CommonData.Story.NeedSaving = false;
                    }
                    catch (Exception)
                    {
                        saveWasSuccessful =
                                new CommandResult(false,
                                                  string.Format("Unable to open file \"{0}\" for writing.  Try again with a different file name or path.",
                                                                saveFileName));
                    }
                }
            }

            // The temporary file is deleted on every outcome, including cancellation and a failed
            // copy.
            File.Delete(tempFileName);
            GC.Collect();

            waitingWindow.Close();
            if (StorySaveDoneEvent != null)
            {
                StorySaveDoneEvent(saveWasSuccessful);
            }
            else
            {
                if (!saveWasSuccessful.Succeeded)
                {
                    DepictionAccess.NotificationService.SendNotificationDialog(
                            saveWasSuccessful.Exception.Message,
                            title);
                }
            }
        }

        void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Each run starts as a success, so an earlier failure on this instance does not carry
            // over.
            saveWasSuccessful = new CommandResult(true);
      
            var worker = sender as BackgroundWorker;
            
            // The worker and DoWork arguments go to the persistence service; nothing else in this
            // class reports progress or sets the cancel flag.
            DomainAccess.DepictionPersistence.SaveDepictionToFile(
                DomainAccess.VisualData,
                CommonData.Story,
                DomainAccess.Router.ElementRulePairs,
                tempFileName,
                worker,
                e);
        }
    }
}
