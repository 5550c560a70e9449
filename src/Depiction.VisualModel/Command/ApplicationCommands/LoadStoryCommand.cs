/*
 * Replaces the current story with one read from a file, either on a BackgroundWorker behind a
 * modal busy window or directly on the calling thread. Execute first resets the running story and
 * UI on the main thread and keeps the old visual data, backdrop and revealers. The worker reads
 * the file, merges the element library and carries bitmap resources across. Completion then runs
 * back on the UI thread: on error or cancel it puts the kept visuals back, otherwise it wires the
 * new story into the canvas, tiles, controls and element provider.
 * StoryPersistence.PercentOfOperationCompleted is shared progress that each stage advances and the
 * busy window displays.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel;
using Depiction.DomainModel.DepictionExceptions;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Factory;
using Depiction.DomainModel.Interface;
using Depiction.TileProvider.HostView;
using Depiction.UI.Core;
using Depiction.UI.Core.Interface;
using Depiction.UIElements;
using Depiction.UIElements.Dialog;
using Depiction.VisualModel.DialogActions;
using Depiction.VisualModel.Entity;
using Depiction.VisualModel.NewWPFOverrides;
using Depiction.VisualModel.Providers;

namespace Depiction.VisualModel.Command.ApplicationCommands
{
    [Obfuscation(StripAfterObfuscation=true,Exclude=true,ApplyToMembers=false)]
    public class LoadStoryCommand : AbstractBaseCommand
    {
        /// <summary>
        /// Raised at the end of ThingsToDoAfterStoryLoads with loadWasSuccessful.
        /// </summary>
        public event Action<CommandResult> StoryLoadDoneEvent;

        private BackgroundWorker bgWorker = new BackgroundWorker();
        /// <summary>
        /// Set to a failure in bgWorker_RunWorkerCompleted when the worker errors or is cancelled.
        /// </summary>
        public CommandResult loadWasSuccessful = new CommandResult(true);

        private readonly string fileName;
        private readonly bool runInBackground;

        private readonly DepictionBusyWindow waitingWindow = new DepictionBusyWindow();
        /// <summary>
        /// The visual data, backdrop and revealers current before the load, captured in
        /// PrepareDepictionForLoad; failure puts them back, and success takes the old revealers off
        /// the world canvas.
        /// </summary>
        private IVisualData oldData;
        private IElementDisplayer oldBackdrop;
        private ThreadSafeObservableCollection<IRevealer> oldRevealers;
        public IVisualData OldData
        {
            get { return oldData; }
        }

        public LoadStoryCommand(string fileName, bool runInBackground)
        {
            this.fileName = fileName;
            this.runInBackground = runInBackground;

            // The tooltip is set up front and allowed to show on the disabled button, so once
            // CancelButton_Click disables it the user still sees why.
            waitingWindow.CancelButton.ToolTip = "Canceling load...";
            ToolTipService.SetShowOnDisabled(waitingWindow.CancelButton, true);
        }

        protected override CommandResult Execute()
        {
            // Runs synchronously before the worker starts, so the old story is cleared on the main
            // thread before any background reading begins.
            PrepareDepictionForLoad();

            bgWorker.DoWork += bgWorker_DoWork;
            bgWorker.WorkerReportsProgress = true;
            bgWorker.WorkerSupportsCancellation = true;
            bgWorker.RunWorkerCompleted += bgWorker_RunWorkerCompleted;
            bgWorker.ProgressChanged += bgWorker_ProgressChanged;
            waitingWindow.CancelButton.Click += CancelButton_Click;
            if (runInBackground)
                StartLoadInBackground();
            else
                LoadInForeground();
            return null;
        }

        /// <summary>
        /// Wraps a DepictionDeserializationException in a plain Exception whose message names the
        /// story kind and the reason. For example, with StoryName "map" and reason "the header is
        /// missing", the text becomes "Could not load this map file, because the header is
        /// missing."; on the background path that becomes e.Error and is shown in the Load Error
        /// box.
        /// </summary>
        private static IStory LoadStoryFile(string toLoadFile, BackgroundWorker worker, DoWorkEventArgs e)
        {
            IStory story;
            try
            {
                story = StoryPersistence.LoadStoryFromFile(toLoadFile, worker, e);
                if (story == null)
                    return story;
            }
            catch (DepictionDeserializationException ex)
            {
                throw new Exception(String.Format("Could not load this {1} file, because {0}.", ex.Message, UIAccess.Product.StoryName));
            }
            return story;
        }

        /// <summary>
        /// Resets progress to 0, takes the UI back to the world canvas, drops the tile provider,
        /// cancels the router and any quickstart, keeps the old visuals and clears the story and
        /// undo stack, ending with progress at 3.
        /// </summary>
        private void PrepareDepictionForLoad()
        {
            StoryPersistence.PercentOfOperationCompleted = 0;
            waitingWindow.BusyProgressBar.Value = StoryPersistence.PercentOfOperationCompleted;
            waitingWindow.Caption = "Preparing for load . . .";
            //reset some stuff on the main thread
            if (VisualAccess.DepictionWindow != null)
            {
                VisualAccess.DepictionWindow.GoToWorldCanvasScreen();
            }
            if (VisualAccess.WorldCanvas != null)
                VisualAccess.WorldCanvas.SetTileProvider(null);
            if (DomainAccess.Router != null)
                DomainAccess.Router.CancelAsync();
            VisualAccess.ClearDataRequests();
            if (QuickstartDataSelectorActions.quickstartDataDialog != null)
                QuickstartDataSelectorActions.quickstartDataDialog.Visibility = Visibility.Collapsed;

            //if we've elected to cancel the quickstart created from the previous region from being created, do so
            if (CreateRegionCommand.quickStartThread.WorkerSupportsCancellation)
                CreateRegionCommand.quickStartThread.CancelAsync();

            oldData = DomainAccess.VisualData;
            // the backdrop and revealers live in a shared store that the loaded story replaces: keep them to take
            // them off the map, or to put them back if the load fails
            oldBackdrop = oldData.PrimaryDisplayer;
            oldRevealers = oldData.RevealerCollection;
            VisualAccess.ClearQuickstartData();

            //reset the story before loading the new one
            CommonData.Story.ClearStory();
            CommonData.DoUndoStack.Reset();
            StoryPersistence.PercentOfOperationCompleted += 3;
            waitingWindow.BusyProgressBar.Value = StoryPersistence.PercentOfOperationCompleted;
        }

        // ReSharper disable RedundantIfElseBlock
        private void LoadThingsThatCanBeDoneInBackground(IStory newStory, BackgroundWorker w, DoWorkEventArgs e)
        {
            if (newStory == null)
                return;

            //unattach events while loading
            DepictionElementProvider.Instance.UnAttachEvents();

            //set up element provider:
            if (DomainAccess.PortalAccessor != null && !DomainAccess.PortalAccessor.ItemsRequested)
                DomainAccess.PortalAccessor.RequestItemsForRegionAsynchronously();

            //load the element library
            if ((StoryPersistence.ReportProgressCheckForCancel(w, ++StoryPersistence.PercentOfOperationCompleted, "Loading element library...", e)))
                return;
            // A fresh repository is loaded from the library and merged into the story's own
            // prototypes.
            PrototypeRepository toLoad = new PrototypeRepository();
            toLoad.LoadAllPrototypesFromLibrary();
            newStory.PrototypeRepository.MergePrototypes(toLoad);
            //add back old bitmap resources:
            ResourceDictionary previousBitmaps = CommonData.Story.BitmapResources;
            // Copies only keys the new story lacks, so a bitmap saved in the file wins over one of
            // the same key from the story still current.
            foreach (object key in previousBitmaps.Keys)
            {
                if (!newStory.BitmapResources.Contains(key))
                {
                    newStory.BitmapResources.Add(key, previousBitmaps[key]);
                }
            }
        }

        /// <summary>
        /// Called on the UI thread after an error or cancel. It returns the window to the quick
        /// start screen with a title that names no file, reinstates the visuals kept in
        /// PrepareDepictionForLoad, clears the story and closes the busy window, which ends the
        /// modal ShowDialog in StartLoadInBackground.
        /// </summary>
        private void GoBackToOriginalStateIfLoadFailsIsCancelled()
        {
            VisualAccess.DepictionWindow.SetIntroScreenTo(DepictionMainWindow.IntroScreens.QuickStartScreen);
            VisualAccess.DepictionWindow.Title = DomainAccess.DepictionWithVersion;
            //the half-read view replaced the shared backdrop and revealers: put back those on the map, emptied as New does
            DomainAccess.VisualData = oldData;
            oldData.PrimaryDisplayer = oldBackdrop;
            oldData.RevealerCollection = oldRevealers;
            ((DepictionCanvas)oldBackdrop).RemoveManuallyAddedElements();
            oldBackdrop.AttachCollectionsToItemsControlsForVisuals();
            foreach (DepictionRevealerCanvas revealer in oldRevealers)
            {
                revealer.RemoveManuallyAddedElements();
                revealer.AttachCollectionsToItemsControlsForVisuals();
            }
            //the load unhooked the element provider from this story (or from the half-read revealers)
            DepictionElementProvider.Instance.UnAttachEvents();
            DepictionElementProvider.Instance.AttachEvents();
            CommonData.Story.ClearStory();
            if (VisualAccess.DepictionWindow != null)
            {
                VisualAccess.DepictionWindow.EnableMainWindowRoot();
            }
            waitingWindow.Close();
        }

        // ReSharper disable FunctionComplexityOverflow
        private void ThingsToDoAfterStoryLoads(IStory newStory)
        {
            if (newStory == null)
                return;
            GC.Collect();
            CommonData.Story = newStory;
            CommonData.Story.CurrentStoryName = fileName;
            // Restarts the router cancelled in PrepareDepictionForLoad.
            DomainAccess.Router.BeginAsync();

            //fix up the depictionelementprovider and visualholder:
            DepictionElementProvider.ResetDepictionElementProvider();
            if (VisualAccess.VisualElementHolder != null && VisualAccess.VisualElementHolder.DepictionWindowActions != null)
            {
                VisualAccess.VisualElementHolder.DepictionWindowActions.AttachthingsToPrototypeRepo();
            }

            //create the canvas object.
            waitingWindow.BusyProgressBar.Value = ++StoryPersistence.PercentOfOperationCompleted;
            waitingWindow.Caption = "Setting up window...";
            if (VisualAccess.DepictionWindow != null)
            {
                // For a file "C:\maps\flood.ext" the title becomes the versioned product name,
                // then " : flood".
                VisualAccess.DepictionWindow.Title = String.Format("{0} : {1}", DomainAccess.DepictionWithVersion, Path.GetFileNameWithoutExtension(fileName));
                VisualAccess.DepictionWindow.GoToWorldCanvasScreen();
            }
            waitingWindow.BusyProgressBar.Value = ++StoryPersistence.PercentOfOperationCompleted;

            waitingWindow.Caption = "Setting element visuals...";
            //the saved layers name their elements by key: join them to the loaded elements
            var loadedElements = CommonData.Story.ElementRepository.GetAllElementsAndChildren();
            var backdrop = (DepictionCanvas)DomainAccess.VisualData.PrimaryDisplayer;
            backdrop.RestoreElements(loadedElements);
            backdrop.AttachToElementRepository();
            foreach (DepictionRevealerCanvas revealerCanvas in DomainAccess.VisualData.RevealerCollection)
                revealerCanvas.RestoreElements(loadedElements);
            //add a dumby primary and reveal displayer, in case this is from an earlier version of the app.
            if (DomainAccess.VisualData.PrimaryDisplayer != null && !DomainAccess.VisualData.PrimaryDisplayer.VisualSetupComplete)
            {
                DomainAccess.VisualData.PrimaryDisplayer.CreateCanvasItemsControl();
            }
            foreach (DepictionRevealerCanvas revealerCanvas in DomainAccess.VisualData.RevealerCollection)
            {
                if (!revealerCanvas.VisualSetupComplete)
                {
                    revealerCanvas.CreateCanvasItemsControl();
                }
            }

            //add to canvas and fit to window
            if (VisualAccess.WorldCanvas != null)
            {
                // The old revealers are taken off the world canvas before the new ones are placed
                // on it, so the two sets never sit on it together.
                foreach (var revealer in oldRevealers)
                    revealer.RemoveDepictionCanvasFromParent();
                VisualAccess.WorldCanvas.Backdrop = DomainAccess.VisualData.PrimaryDisplayer;
                foreach (DepictionRevealerCanvas revealerCanvas in DomainAccess.VisualData.RevealerCollection)
                    revealerCanvas.PlaceDepictionCanvasOnParent(VisualAccess.WorldCanvas);

                waitingWindow.BusyProgressBar.Value = ++StoryPersistence.PercentOfOperationCompleted;

                waitingWindow.Caption = String.Format("Setting {0} area...", UIAccess.Product.StoryName);

                // The viewport width in degrees sets the jump scale; with NorthEast longitude
                // -122.0 and NorthWest -122.5 the width is 0.5, and the canvas centres on the
                // viewport centre.
                double tileExtent = DomainAccess.VisualData.ViewportExtent.NorthEast.Longitude - DomainAccess.VisualData.ViewportExtent.NorthWest.Longitude;
                new JumpWorldCanvasToLocationAndScaleCommand(tileExtent, DomainAccess.VisualData.ViewportExtent.Center).ExecuteCommand();

                VisualAccess.WorldCanvas.AddBoundingBoxVisual(CommonData.Story.RegionExtent);

                VisualAccess.VisualElementHolder.NavigationControlActions.ShowControl(true);

                //create the tile provider
                TileProviderHostView continuusTiler;
                // If the tiler named in the settings is not installed, no tile provider is set, so
                // the null set in PrepareDepictionForLoad stands.
                if (DomainModel.Repository.AddinRepository.InstalledTilers.TryGetValue(VisualModel.Properties.Settings.Default.TilingSourceName, out continuusTiler))
                    VisualAccess.WorldCanvas.SetTileProvider(continuusTiler);
            }
            DomainAccess.DepictionGeocoder = VisualAccess.GetDepictionGeocoder(VisualAccess.GetQuickstartData());
            //correct annotation positions, since they don't move with the offset
            if (CommonData.Story.Annotations != null)
            {
                foreach (AnnotationElement element in CommonData.Story.Annotations)
                {
                    element.CorrectPixelLocationForOffset();
                }
            }
            DomainAccess.VisualData.PrimaryDisplayer.AttachCollectionsToItemsControlsForVisuals();
            // ReSharper disable once PossibleInvalidCastExceptionInForeachLoop
            foreach (DepictionRevealerCanvas revealerCanvas in DomainAccess.VisualData.RevealerCollection)
            {
                // Each revealer's extent is corrected against the world canvas before its
                // collections are attached to its items controls.
                revealerCanvas.CorrectExtent(VisualAccess.WorldCanvas);
                revealerCanvas.AttachCollectionsToItemsControlsForVisuals();
            }

            DepictionElementProvider.ResetDepictionElementProvider();

            if (VisualAccess.VisualElementHolder != null)
            {
                VisualAccess.VisualElementHolder.AttachElementsToControls();
                VisualAccess.VisualElementHolder.DisplayContentActions.UpdateDisplayContentAfterLoad();
                VisualAccess.VisualElementHolder.DisplayContentActions.SetupDisplayContent();
                VisualAccess.VisualElementHolder.ManageContentActions.SetManageContentElements();
            }

            //re-attach events
            DepictionElementProvider.Instance.AttachEvents();

            //redo properties and behaviors, for migration purposes, and other migration related activities.
            if (StoryPersistence.OriginalVersionOfCurrentLoadedDepiction <= 5)
            {
                foreach (IElementInternal element in CommonData.Story.ElementRepository.AllElements)
                {
                    foreach (IProperty property in element.Properties)
                        if (property is Property)
                            CommonData.ActionRunner.RunActions(element, ((Property)property).PostSetActions, false);
                }

                //---borne forward actions---
                foreach (IElementInternal element in CommonData.Story.ElementRepository.AllElements)
                {
                    element.UpdateInteractions();
                }
            }

            // Cleared only after all the setup above, so the freshly loaded story starts out
            // unmodified whatever those steps changed.
            if (CommonData.Story != null)
                CommonData.Story.NeedSaving = false;

            if (VisualAccess.DepictionHelpMenuContent != null)
            {
                VisualAccess.DepictionHelpMenuContent.PlaceHelpOnNewParent( VisualAccess.MainDialogCanvas);
            }
            if (VisualAccess.DepictionWindow != null)
            {
                VisualAccess.DepictionWindow.EnableMainWindowRoot();
            }
            VisualAccess.ConnectActivityWidgetToRouter();
            if (VisualAccess.WorldCanvas != null)
                VisualAccess.WorldCanvas.SetScaleValuesFromScale();
            waitingWindow.Close();
            GC.Collect();
            if (StoryLoadDoneEvent != null)
                StoryLoadDoneEvent(loadWasSuccessful);
        }

        /// <summary>
        /// The foreground dispatcher stays null for as long as the worker runs;
        /// bgWorker_RunWorkerCompleted sets it back to the main window's dispatcher. ShowDialog
        /// blocks here until a completion path closes the busy window. If there is no main window,
        /// no dialog is shown and Execute returns at once.
        /// </summary>
        private void StartLoadInBackground()
        {
            CommonData.depictionAccessInternalHandle.ForegroundThreadDispatcher = null;
            bgWorker.RunWorkerAsync();
            if (VisualAccess.DepictionWindow != null)
            {
                VisualAccess.DepictionWindow.DisableMainWindowRoot();
                waitingWindow.Owner = VisualAccess.DepictionWindow;
                waitingWindow.Title = String.Format("Loading {0}", fileName);
                waitingWindow.Caption = String.Format("Please wait while your {0} is loaded.", UIAccess.Product.StoryName);
                waitingWindow.ShowDialog();
            }
        }

        /// <summary>
        /// CancelAsync only raises a request; the worker stops at its next
        /// ReportProgressCheckForCancel. The button is disabled so the request is made just once.
        /// </summary>
        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            bgWorker.CancelAsync();
            waitingWindow.Caption = "Canceling load...";
            waitingWindow.CancelButton.IsEnabled = false;
        }

        private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            waitingWindow.BusyProgressBar.Value = e.ProgressPercentage;
            // A UserState that is not a string leaves the caption null.
            waitingWindow.Caption = e.UserState as string;
        }

        void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CommonData.depictionAccessInternalHandle.ForegroundThreadDispatcher = VisualAccess.DepictionWindow.Dispatcher;
            waitingWindow.CancelButton.IsEnabled = false;
            // A story that comes back null also lands here, because bgWorker_DoWork sets e.Cancel
            // for it; e.Result is read only on the success branch.
            if (e.Error != null || e.Cancelled)
            {
                loadWasSuccessful = new CommandResult(false);
                GoBackToOriginalStateIfLoadFailsIsCancelled();
                if (e.Error != null)
                {
                    DepictionMessageBox.Show(Application.Current.MainWindow, e.Error.Message, "Load Error");
                }
            }
            else
            {
                IStory newStory = e.Result as IStory;
                ThingsToDoAfterStoryLoads(newStory);
            }
        }

        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            IStory newStory = LoadStoryFile(fileName, worker, e);
            // e.Cancel is checked between stages, so a cancel seen while reading the file skips
            // the library merge and the last progress report.
            if (!e.Cancel)
            {
                LoadThingsThatCanBeDoneInBackground(newStory, worker, e);
            }
            if (!e.Cancel)
            {
                StoryPersistence.ReportProgressCheckForCancel(worker, StoryPersistence.PercentOfOperationCompleted += 3, "Preparing to create visuals...", e);
            }

            if (newStory == null)
            {
                e.Cancel = true;
            }
            e.Result = newStory;
        }

        /// <summary>
        /// Runs every stage in turn on the calling thread with no worker and no busy dialog.
        /// </summary>
        private void LoadInForeground()
        {
            IStory newStory = LoadStoryFile(fileName, null, null);
            LoadThingsThatCanBeDoneInBackground(newStory, null, null);
            ThingsToDoAfterStoryLoads(newStory);
        }
    }
}
