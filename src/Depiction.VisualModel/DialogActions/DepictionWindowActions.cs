/*
 * Builds the main application window and connects it to the rest of the program: startup, the
 * intro screens, the routed commands and shutdown. The constructor creates the window, and
 * StartMainApp then sets up the global services and the story before running the WPF message loop.
 * Most UI wiring waits for the window's Loaded event, because it needs the window's named child
 * controls. Almost all state lives in shared static holders (CommonData, DomainAccess,
 * VisualAccess), so later handlers rely on the order in which startup fills them. Closing is
 * intercepted so the user can save first, and optionally run an update, before Terminate shuts the
 * application down.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BugzScoutDotNet;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.NonWPFConverters;
using Depiction.Core.Service;
using Depiction.DataAdapter.Access.Email;
using Depiction.DataExport;
using Depiction.DataProvider;
using Depiction.MapService.Adapter;
using Depiction.DomainModel;
using Depiction.DomainModel.Data;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Service.Geocoder;
using Depiction.DomainModel.Factory;
using Depiction.DomainModel.Interaction;
using Depiction.VisualModel.NewWPFOverrides;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.Repository;
using Depiction.DomainModel.Service;
using Depiction.DomainModel.UnifiedDepictionWebService;
using Depiction.DomainModel.ValueObject;
using Depiction.DomainModel.WebService;
using Depiction.PortalAccess;
using Depiction.Resources;
using Depiction.UI.Core;
using Depiction.UI.Core.Entity;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.MapNavigation;
using Depiction.UI.Core.Product;
using Depiction.UI.Core.Service;
using Depiction.UI.Core.ValueObject;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements;
using Depiction.UIElements.CommandAccess;
using Depiction.UIElements.CustomControls;
using Depiction.UIElements.DepictionItemsControls;
using Depiction.UIElements.Dialog;
using Depiction.UIElements.SoftwareShieldUIElements;
using Depiction.UIElements.ViewDialogs;
using Depiction.Utility;
using Depiction.VisualModel.Command;
using Depiction.VisualModel.Command.ApplicationCommands;
using Depiction.VisualModel.Command.ElementCommand;
using Depiction.VisualModel.Command.Thematic;
using Depiction.VisualModel.Entity;
using Depiction.VisualModel.Factory;
using Depiction.VisualModel.License;
using Depiction.VisualModel.Properties;
using Depiction.VisualModel.UserControlActions;
using Depiction.VisualModel.WpfOverrides;
using Depiction.ViewModel;

namespace Depiction.VisualModel.DialogActions
{
    /// <summary>
    /// Owns one main window for the life of the process. Each routed command the window handles is
    /// bound to one of this class's handlers in BindCommands, and each handler mostly builds and
    /// runs a command object.
    /// </summary>
    public class DepictionWindowActions
    {
        /// <summary>
        /// Used when closing, to check whether the license service is deactivated, and by the renew
        /// and deactivate commands.
        /// </summary>
        private readonly LicensingManager licenseMgr;
        /// <summary>
        /// Shown when StartMainApp begins and closed once the window has loaded, so it covers the
        /// whole of the service setup.
        /// </summary>
        private readonly SplashScreen splash;
        /// <summary>
        /// Created in the constructor and registered as both the application's MainWindow and
        /// DomainAccess.DepictionWindow, so other code can reach it before it is shown.
        /// </summary>
        private readonly DepictionMainWindow window;
        private readonly Application mainApp;

        /// <summary>
        /// Built in AddPanelFromCode. It must exist before AttachthingsToPrototypeRepo runs,
        /// because that method calls into it without a null check.
        /// </summary>
        private AddContentActions addContentActions;
        private InteractionsActions interactionsActions;

        private OpenHelpCommand helpCommand;

        /// <summary>
        /// Created in AddPanelFromCode and subscribed to ExceptionHandler.OnErrorHandled. Terminate
        /// unsubscribes and stops it, then sets it to null.
        /// </summary>
        private FogBugzPoller poller;

        /// <summary>
        /// These dialogs are static and created lazily, so one instance of each is reused for every
        /// time the menu item is chosen.
        /// </summary>
        private static AboutDialog aboutDialog;
        private static LicenseDialog licenseDialog;
        private static UpdateDialog updateDialog;

        /// <summary>
        /// Guards the two "new story" commands through CanCreateNewRegions. It becomes false while
        /// a typed location is geocoded, and true again on empty input, on failure, or when a new
        /// story command completes.
        /// </summary>
        private bool canCreate = true;

        /// <summary>
        /// Needs an existing Application, because it sets Application.Current.MainWindow and merges
        /// the UI config dictionary into Application.Current.Resources before any window content
        /// loads.
        /// </summary>
        public DepictionWindowActions(LicensingManager licenseMgr, Application startup, SplashScreen splash)
        {
            this.licenseMgr = licenseMgr;
            this.splash = splash;
            mainApp = startup;
            window = new DepictionMainWindow();
            DomainAccess.DepictionWindow = window;
            Application.Current.MainWindow = window;
            LoadUiConfigResources();
        }

        /// <summary>
        /// mainApp.Run blocks until the application shuts down, so every setup step and event
        /// hookup has to happen before it. A null openedFile passes the empty-string check and is
        /// stored, but view_Loaded treats null and empty the same way.
        /// </summary>
        public void StartMainApp(string openedFile)
        {
            splash.Show(false);
            // Services come first, because the story setup that follows reads application paths
            // and settings that these services provide.
            InitializeAppServices();
            InitializeStoryStuff();           
            window.Loaded += view_Loaded;
            window.Closing += DepictionWindow_Closing;
            if (openedFile != string.Empty) window.FileToOpen = openedFile;
            mainApp.Run(window);
        }

        /// <summary>
        /// Fills the shared factory and service slots that the rest of the program reads from
        /// CommonData. After that it starts the native libraries, loads settings, hooks the live
        /// email report service and add-ins, and creates the user folders.
        /// </summary>
        private static void InitializeAppServices()
        {
            CommonData.RoadGraphFactory = new RoadGraphFactory();
            CommonData.depictionAccessInternalHandle.ZoneOfInfluenceFactory = new ZoneOfInfluenceFactory();
            CommonData.depictionAccessInternalHandle.SpatialOps = new SpatialOps();
            CommonData.depictionAccessInternalHandle.WfsElementFactory = new WfsElementFactory();
            CommonData.depictionAccessInternalHandle.PortalElementRetriever = new PortalElementFactory();
            CommonData.depictionAccessInternalHandle.PropertyFactory = new PropertyFactory();
            CommonData.depictionAccessInternalHandle.ColorMapFactory = new ColorMapFactory();
            CommonData.depictionAccessInternalHandle.FileBrowser = new FileBrowser();
            CommonData.depictionAccessInternalHandle.ImageWarper = new ImageWarper();
            CommonData.depictionAccessInternalHandle.ArcImsImageRetriever = new ArcImsImageRetriever();
            try
            {
                // A failure here does not stop startup. The user only gets a notification that
                // asks them to restart.
                OSGeo.OGR.Ogr.RegisterAll();
            }
            catch (Exception)
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("Failed at \"Ogr.RegisterAll();\". Please try to restart {0}.", UIAccess.Product.ProductName));
            }
            // This global init is paired with Curl.GlobalCleanup in Terminate.
            SeasideResearch.LibCurlNet.Curl.GlobalInit((int)SeasideResearch.LibCurlNet.CURLinitFlag.CURL_GLOBAL_ALL);
            TemporaryFolderCleanupService.RemoveTempFolder();
            // Settings have to be copied into UserConfigurableProperties before later code reads
            // tiling, units or proxy values from them.
            SetDomainAccessOptionProperties();
            CommonData.LiveEmailReportService = new LiveEmailReportReaderService(new LiveEmailReportReaderFactory());
            // Reader additions and removals are mirrored into UIAccess.ExistingLiveReports. The
            // removal handler may run off the UI thread and marshals itself back.
            CommonData.LiveEmailReportService.LiveEmailReportReaderAdded += LiveEmailReportReaderAdded;
            CommonData.LiveEmailReportService.LiveEmailReportReaderRemoved += LiveEmailReportReaderRemoved;
            ConnectivityService.ListenForNetworkChange();
            // On exit, the per-instance temp folder is removed after pending finalizers have run.
            Application.Current.Exit += OnApplicationExit;
            LoadAddins();
            CreateUserDirectories();
        }
        /// <summary>
        /// Directory.CreateDirectory does nothing when a folder already exists, so this is safe to
        /// run on every start.
        /// </summary>
        private static void CreateUserDirectories()
        {
            Directory.CreateDirectory(DepictionAccess.ApplicationPathService.UserElementsDirectoryPath);
            Directory.CreateDirectory(DepictionAccess.ApplicationPathService.UserInteractionRulesDirectoryPath);
            Directory.CreateDirectory(DepictionAccess.ApplicationPathService.ImagesDirectoryPath);
        }

        private void InitializeStoryStuff()
        {
            //everything that cannot be done until the spinner screen is up goes here
            helpCommand = new OpenHelpCommand();

            // The Story has to be created first, because its BitmapResources and VectorResources
            // are merged into the application resources a few lines down.
            CommonData.Story = new Story();
            DomainAccess.VisualData = new VisualData();
            VisualAccess.VisualElementHolder = new TempVisualElementHolder();
            DomainAccess.PortalAccessor = new PortalAccessor();
            DomainAccess.DepictionPersistence = new StoryPersistence();

            DefaultResourceCopier.CopyResourcesToDirectory(DepictionAccess.ApplicationPathService.ImagesDirectoryPath, "png", true);
            DefaultResourceCopier.CopyResourcesToDirectory(DepictionAccess.ApplicationPathService.DepictionElementPath, "dml", true);

            // Copies the read-only add-in element definitions into the same element folder that
            // the default dml resources were just copied to.
            FileSystemHelper.CopyDirectory(DepictionAccess.ApplicationPathService.ReadOnlyAddInElementsPath, DepictionAccess.ApplicationPathService.DepictionElementPath, true);

            Application.Current.Resources.MergedDictionaries.Add(CommonData.Story.BitmapResources);
            Application.Current.Resources.MergedDictionaries.Add(CommonData.Story.VectorResources);
            AddTileResourceDictionaryToWorldCanvas();

            CommonData.ActionRunner = new ActionRunner();

            // The prototype repository is assigned to the new Story before
            // AppInitializer.Initialize runs, and the interaction rule repository only after it.
            // Keep this order when adding steps.
            CommonData.Story.PrototypeRepository = new PrototypeRepository();
            CommonData.GeometryToTextConverter = new GeometryToOgrConverter();

            AppInitializer.Initialize();
            CommonData.Story.InteractionRuleRepository = new InteractionRuleRepository();
        }

        public void AddTileResourceDictionaryToWorldCanvas()
        {
            // Loads the tiling templates from the Depiction.Resources assembly by pack URI, so the
            // world canvas can find them by resource key.
            var tileResourceDictionary = new ResourceDictionary {Source = new Uri("pack://application:,,,/Depiction.Resources;Component/Resources/TileItemControlResource/TilerTemplates.xaml", UriKind.Absolute)};
            if (!Application.Current.Resources.MergedDictionaries.Contains(tileResourceDictionary))
            {
                Application.Current.Resources.MergedDictionaries.Add(tileResourceDictionary);
            }
        }

        private static void LoadUiConfigResources()
        {
            // The product object decides which UI config XAML is used. The URI is relative and is
            // resolved against the application.
            var uri = new Uri(UIAccess.Product.UiConfigXamlUri, UriKind.Relative);
            var root = new ResourceDictionary  {Source = uri};
            Application.Current.Resources.MergedDictionaries.Add(root);
        }

        /// <summary>
        /// Runs from the Loaded handler, once the window's named child controls exist. It publishes
        /// those controls into VisualAccess, builds the world canvas, creates the action helpers
        /// for each panel, and then binds the commands.
        /// </summary>
        private void AddPanelFromCode()
        {
            // LiveEmailReportReaderRemoved uses this dispatcher to move its work back to the UI
            // thread. Until this line runs, the dispatcher is null and removals happen on whatever
            // thread calls it.
            CommonData.depictionAccessInternalHandle.ForegroundThreadDispatcher = window.Dispatcher;
            VisualAccess.DepictionWindow = window;
            // The handler uses UICoreHelpers.MouseTracker, which is assigned a few lines below.
            // This is fine because no mouse event can run until this method returns on the UI
            // thread.
            window.PreviewMouseMove += window_PreviewMouseMove;

            poller = new FogBugzPoller(window);
            ExceptionHandler.OnErrorHandled += poller.OnErrorHandled;
            var worldCanvas = new DepictionCanvasVisualModelHack();
            UICoreHelpers.MouseTracker = new MouseTracker(worldCanvas);
            // Sets the canvas transform group to its starting projection and viewport, using 0, 0
            // as the arguments.
            JumpWorldCanvasToLocationAndScaleCommand.CalcProjectionAndViewport(worldCanvas.TransGroup, 0, 0);
            var outlineModel = new WorldOutlineBackdropModel(CommonData.PixelConverter);
            var outlineViewModel = new WorldOutlineBackdropViewModel(outlineModel);
            worldCanvas.SetOutlineViewDataContext(outlineViewModel);

            window.worldCanvasHolderGrid.Children.Add(worldCanvas);
            VisualAccess.WorldCanvasHolderGrid = window.worldCanvasHolderGrid;
            VisualAccess.MainDialogCanvas = window.mainDialogCanvas;
            VisualAccess.MenuCanvas = window.MenuLayoutCanvas;
            VisualAccess.WorldCanvas = worldCanvas;
            // The backdrop canvas is attached to the element repository before it becomes the
            // world canvas backdrop.
            var backdrop = new DepictionCanvas("Backdrop");
            backdrop.AttachToElementRepository();
            worldCanvas.Backdrop = backdrop;
            VisualAccess.MenuAndInfoHolderGrid = window.menuAndInfoGrid;
            VisualAccess.LayoutRootGrid = window.LayoutRoot;
            VisualAccess.DepictionElementInfo = new List<ElementInfo>();
            window.alerts.DataContext = DepictionAccess.NotificationService.Messages;
            
            VisualAccess.VisualElementHolder.ElementsToolbar = window.ElementsToolbar;

            UserLocationLogElements userLocationLogElements = UserSettingLists.GetUserLocationLog();
            // Puts the last entry of the saved location log into the location box. When the log is
            // missing or empty, the box keeps its existing text.
            if (userLocationLogElements != null && userLocationLogElements.Count > 0)
                window.depictionLocationEditBox.Text = userLocationLogElements[userLocationLogElements.Count - 1].Location;

            //have to set this one before the main menu
            VisualAccess.DepictionMenuControl = window.DepictionMenu;

            VisualAccess.DepictionManageContent = window.manageContent;
            VisualAccess.DepictionAddContent = window.addContent;
            VisualAccess.DepictionDisplayContent = window.displayContent;
            VisualAccess.DepictionInteractions = window.interactionsControl;
            VisualAccess.DepictionCopyElementToLibrary = window.copyElementToLibrary;
            VisualAccess.DepictionSendToEmail = window.sendToEmail;
            VisualAccess.DepictionHelpMenuContent = window.helpControl;
            VisualAccess.DepictionFileMenuContent = window.fileMenu;

            // shows the publish to web button on the fileMenu
            if (System.Configuration.ConfigurationManager.AppSettings.HasKeys() && System.Configuration.ConfigurationManager.AppSettings["ShowPublishToWeb"] != null)
            {
                // Only the key's presence is checked, so any value, even an empty one, shows the
                // button. Without the key, the button is shown only for the DebugProduct.
                window.fileMenu.publishToWebButton.Visibility = Visibility.Visible;
            }
            // otherwise show it for the debug product
            else if (UIAccess.Product is DebugProduct)
                window.fileMenu.publishToWebButton.Visibility = Visibility.Visible;

            // Each panel gets an actions object that wraps the control taken from the window. The
            // holder keeps them so other code can reach them.
            VisualAccess.VisualElementHolder.ManageContentActions = new ManageContentActions(window.manageContent);
            VisualAccess.VisualElementHolder.NavigationControlActions = new NavigationControlActions(window.navigationControl);
            VisualAccess.VisualElementHolder.DisplayContentActions = new DisplayContentActions(window.displayContent);          
            VisualAccess.VisualElementHolder.CopyElementToLibraryActions = new CopyElementToLibraryActions(window.copyElementToLibrary);           
            VisualAccess.VisualElementHolder.SendToEmailActions = new SendToEmailActions(window.sendToEmail);
            ActiveFeedsActions.Attach(window.activeFeedsControl);

            // Must come before AttachthingsToPrototypeRepo, which calls
            // addContentActions.AttachToPrototypeLibrary.
            addContentActions = new AddContentActions(window.addContent);
            interactionsActions = new InteractionsActions(window.interactionsControl);

            VisualAccess.VisualElementHolder.DepictionWindowActions = this;
            AttachthingsToPrototypeRepo();

            // Relies on VisualAccess.WorldCanvas, which was set earlier in this method.
            EnableGlobalContextMenu();
            BindCommands();

            window.ElementsToolbar.SelectionChanged += ElementsToolbar_SelectionChanged;
            // With single selection, SelectedItem in ElementsToolbar_SelectionChanged is always
            // the one item just picked.
            window.ElementsToolbar.SelectionMode = SelectionMode.Single;
        }

        void window_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            UICoreHelpers.MouseTracker.UpdatePosition();
        }

        /// <summary>
        /// Each call adds another PropertyChanged subscription, so calling it twice makes the
        /// toolbar reload twice for every change. The repository hookup is skipped when there is no
        /// story or repository, but the add-content hookup always runs.
        /// </summary>
        public void AttachthingsToPrototypeRepo()
        {
            if (CommonData.Story != null && CommonData.Story.PrototypeRepository !=null)
            {
                CommonData.Story.PrototypeRepository.PropertyChanged += ElementFactory_PropertyChanged;
            }
            addContentActions.AttachToPrototypeLibrary();
        }

        private void view_Loaded(object sender, RoutedEventArgs e)
        {
            // The panels are built first, so VisualAccess and the command bindings are ready
            // before a story loads or the welcome screen appears.
            AddPanelFromCode();
            window.Title = DomainAccess.DepictionWithVersion;
            // A zero duration closes the splash at once, with no fade.
            splash.Close(TimeSpan.FromSeconds(0));

            if (! String.IsNullOrEmpty(window.FileToOpen))
            {
                // A file given at startup is loaded straight away. Its completion handler picks
                // between the main map and the welcome screen.
                var loadCommand = new LoadStoryCommand(window.FileToOpen, true);
                loadCommand.StoryLoadDoneEvent += loadCommand_StoryLoadDoneEvent;
                loadCommand.ExecuteCommand(false);
            }
            else
            {
                // With no file to open, the story is cleared and the welcome screen is shown.
                CommonData.Story.ClearStory();
                window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.WelcomeUi);
            }
        }

        /// <summary>
        /// Unlike loadStory_StoryLoadDone, this does not reset NeedSaving, and every failure goes
        /// back to the welcome screen.
        /// </summary>
        private void loadCommand_StoryLoadDoneEvent(CommandResult result)
        {
            if (result.Succeeded)
            {
                window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.MainMapUi);
            }
            else
            {
                window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.WelcomeUi);
            }
        }

        /// <summary>
        /// Both branches cancel the close that is happening now and unhook this handler. The save
        /// callback then closes the window itself, and the later window.Close call does not ask the
        /// user again. On a cancelled save, the handler is hooked up again so the next close asks
        /// once more.
        /// </summary>
        private void DepictionWindow_Closing(object sender, CancelEventArgs e)
        {
            string question = StringConstants.WouldYouLikeToSaveStoryBeforeExit;
            if (licenseMgr.LicenseService != null && licenseMgr.LicenseService.IsDeactivated)
            {
                // With a deactivated license, the prompt only offers Yes and No, and
                // CloseAfterSave closes without checking the result.
                var saveCommand = new AskForAndDoSaveCommand(question, MessageBoxButton.YesNo);
                e.Cancel = true;
                window.Closing -= DepictionWindow_Closing;
                saveCommand.StorySaveCommandDone += CloseAfterSave;
                saveCommand.ExecuteCommand();
            }
            else
            {
                // Check For Update
                if (updateDialog != null && updateDialog.doUpdate)
                {
                    // When a pending update is declined, the window stays open and the update flag
                    // is cleared, so a plain close later does not run the updater.
                    if (!updateDialog.ConfirmDepictionUpdate())
                    {
                        e.Cancel = true;
                        updateDialog.doUpdate = false;
                        return;
                    }
                    question = StringConstants.WouldYouLikeToSaveStoryBeforeUpdate;
                }

                // The question is either the exit question or, when an update was confirmed, the
                // update question.
                var saveCommand = new AskForAndDoSaveCommand(question);
                e.Cancel = true;
                window.Closing -= DepictionWindow_Closing;
                saveCommand.StorySaveCommandDone += CloseOrUpdateAfterSave;
                saveCommand.ExecuteCommand();
            }
        }

        /// <summary>
        /// Queued on the dispatcher at Send priority, so shutdown runs as soon as the save
        /// command's callback returns instead of inside it.
        /// </summary>
        private void CloseAfterSave(CommandResult result)
        {
            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                Terminate();
                window.Close();
            }), DispatcherPriority.Send);
        }

        /// <summary>
        /// The close is treated as cancelled when the save failed or when the prompt returned
        /// MessageBoxResult.Cancel. For example, Succeeded true with ReturnableResult Cancel still
        /// cancels the close.
        /// </summary>
        private void CloseOrUpdateAfterSave(CommandResult saveResult)
        {
            bool cancel = !saveResult.Succeeded;
            if (saveResult.ReturnableResult is MessageBoxResult)
            {
                var result = (MessageBoxResult)saveResult.ReturnableResult;
                if (result.Equals(MessageBoxResult.Cancel)) cancel = true;
            }

            if (cancel)
            {
                // This handler was removed before the prompt. Adding it back makes the next close
                // attempt ask to save again.
                window.Closing += DepictionWindow_Closing;
                if (updateDialog != null)
                    updateDialog.doUpdate = false;
            }
            else 
            {
                // Run Update Client
                if (updateDialog != null && updateDialog.doUpdate)
                {
                    // If the updater client cannot be started, the window stays open, the closing
                    // prompt is hooked up again and the pending update is dropped.
                    if (!updateDialog.RunDepictionUpdaterClient())
                    {
                        window.Closing += DepictionWindow_Closing;
                        updateDialog.doUpdate = false;
                        return;
                    }
                }
                window.Dispatcher.BeginInvoke(new Action(()=>{
                    Terminate();
                    window.Close();
                }), DispatcherPriority.Send);
            }
        }

        /// <summary>
        /// Pending usage metrics are logged and ApplicationClosing is set before the cache save and
        /// the native cleanup. The poller is unhooked from ExceptionHandler before it is stopped,
        /// so no error is sent to it after it stops. Shutdown comes last.
        /// </summary>
        private void Terminate()
        {
            WebServiceFacade.LogQueuedMetrics();
            CommonData.ApplicationClosing = true;     
            CommonData.GeocodingCache.SaveCache();
            SeasideResearch.LibCurlNet.Curl.GlobalCleanup();
            if (poller != null)
            {
                ExceptionHandler.OnErrorHandled -= poller.OnErrorHandled;
                poller.Terminate();
            }
            if (DomainAccess.Router != null)
                DomainAccess.Router.CancelAsync();
            poller = null;
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Both methods forward to the world canvas. Calling them only works after AddPanelFromCode
        /// has set VisualAccess.WorldCanvas.
        /// </summary>
        public void EnableGlobalContextMenu()
        {
            VisualAccess.WorldCanvas.EnableContextMenu();
        }
        public void DisableGlobalContextMenu()
        {
            VisualAccess.WorldCanvas.DisableContextMenu();
        }

        /// <summary>
        /// All bindings are added to the window, so routed commands raised by any element inside
        /// the window bubble up to these handlers. Handlers given a CanExecute callback are enabled
        /// or disabled by it. The rest are always enabled.
        /// </summary>
        private void BindCommands()
        {
            var bindings = window.CommandBindings;

            // Zoom commands
            bindings.Add(new CommandBinding(NavigationCommands.IncreaseZoom, zoomIncreaseDecrease_Executed));
            // Both zoom directions share one handler. The amount, taken from the command
            // parameter, decides the direction.
            bindings.Add(new CommandBinding(NavigationCommands.DecreaseZoom, zoomIncreaseDecrease_Executed));

            // Navigation commands
            bindings.Add(new CommandBinding(MapNavigationCommands.PanLeft, panLeft_Executed));
            bindings.Add(new CommandBinding(MapNavigationCommands.PanRight, panRight_Executed));
            bindings.Add(new CommandBinding(MapNavigationCommands.PanUp, panUp_Executed));
            bindings.Add(new CommandBinding(MapNavigationCommands.PanDown, panDown_Executed));

            // Others
            bindings.Add(new CommandBinding(ApplicationCommands.Help, OnHelp));
            bindings.Add(new CommandBinding(ApplicationCommands.Undo, OnUndo, UndoCanExecute));
            bindings.Add(new CommandBinding(ApplicationCommands.Redo, OnRedo, RedoCanExecute));

            // Welcome UI logic
            bindings.Add(new CommandBinding(DepictionRoutedCommands.StartNewStoryFromLocationCommand, NewStoryFromLocation, CanCreateNewRegions));
            // Both new-story commands share CanCreateNewRegions, so neither can start while a
            // typed location is being geocoded.
            bindings.Add(new CommandBinding(DepictionRoutedCommands.StartNewStoryFromMapCommand, NewStoryWithoutLocation, CanCreateNewRegions));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.ShowMainMapScreen, ShowMainMap));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.BackToIWouldLikeToScreen, backToInitialChoiceScreen_Executed));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.ToSampleDepictionScreen, ShowSampleDepictionScreen));
            // Enabled only when a parameter is supplied, since LoadSampleDepiction casts it to
            // SampleFile.
            bindings.Add(new CommandBinding(DepictionRoutedCommands.LoadStoryCommand, LoadSampleDepiction, IsThereSomethingToLoad));

            // File Menu commands
            bindings.Add(new CommandBinding(ApplicationCommands.New, CreateNewStory));
            bindings.Add(new CommandBinding(ApplicationCommands.Open, LoadStory));
            // Save and Save As stay disabled until the story has a region extent.
            bindings.Add(new CommandBinding(ApplicationCommands.Save, SaveStory, RegionExtentNotNull));
            bindings.Add(new CommandBinding(ApplicationCommands.SaveAs, SaveAsStory, RegionExtentNotNull));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.PublishToWeb, PublishToWeb_Executed));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.TipControl, TipControl_Executed));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.OpenHelpCommand, OpenHelpCommand_Executed));
            // Print is disabled while a print sequence is busy or when there is no region.
            bindings.Add(new CommandBinding(ApplicationCommands.Print, PrintExecuted, PrintCanExecute));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.SettingsCommand, OnSettings));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.ExitCommand, Exit));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.TutorialsCommand, Tutorials));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.AboutCommand, About));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.UpdateCommand, Update));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.StartUpdateProgramCommand, UpdateStart));

            // Top Menu commands
            bindings.Add(new CommandBinding(DepictionRoutedCommands.DisplayDepictionMenuCommand, DisplayDepictionMenu_Executed));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.DisplayAddContentCommand, DisplayAddContent_Executed));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.DisplayContentCommand, DisplayDisplayContent_Executed));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.DisplayManageContentCommand, DisplayManageContent_Executed));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.DisplayInteractionsCommand, DisplayInteractions_Executed));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.DisplayFileManagerCommand, DisplayFileManager_Executed));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.DisplayHelpManagerCommand, DisplayHelpManager_Executed));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.QuickstartInfoCommand, QuickstartInfo_Executed));

            bindings.Add(new CommandBinding(DepictionRoutedCommands.LicensingCommand, ShowLicenseInfo));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.DeactivateLicenseCommand, DeactivateLicense));
            bindings.Add(new CommandBinding(DepictionRoutedCommands.RenewLicenseCommand, RenewLicense));


            //damned wpf!  We have to manually wire this up, can't find it in the visual tree

            bindings.Add(new CommandBinding(ResourceCommandHolder.ShowElementPropertiesCommand, ShowElementProperty));
            bindings.Add(new CommandBinding(DepictionBaseItemsControl.MoveDraggableCommand, MoveDraggable));

        }

        private void OpenHelpCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Builds a new help command each time, unlike OnHelp, which reuses the one created at
            // startup.
            var toExecute = new OpenHelpCommand();
            toExecute.ExecuteCommand();
        }

        private static void QuickstartInfo_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be an ElementViewModel. Anything else makes the cast throw. The
            // element's description becomes the dialog body and its name the title.
            var elementVm = (ElementViewModel) e.Parameter;
            string name = elementVm.Name;
            string description = elementVm.Description;
            DepictionAccess.NotificationService.SendNotificationDialog(description, name);
        }

        private static void ShowElementProperty(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not an IElement is ignored silently.
            var elem = e.Parameter as IElement;
            if (elem == null)
                return;
            var showPropeties = new ShowElementPropertiesCommand(new List<IElement> {elem});
            showPropeties.ExecuteCommand();
        }


        private static void MoveDraggable(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a boxed KeyValuePair of draggable and target point. Any other
            // type, or null, makes the unboxing throw.
            var move = (KeyValuePair<IDraggable, Point>)e.Parameter;
            new MoveDragableCommand(move.Key, move.Value).ExecuteCommand();
        }

        private static void RebuildAddinsExecute(object sender, ExecutedRoutedEventArgs e)
        {
            LoadAddins();
            var sb = new StringBuilder();
            foreach (var s in AddinRepository.AvailableAddins)
                sb.AppendLine(s);
            CommonData.depictionAccessInternalHandle.NotificationService.SendNotificationDialog(sb.ToString());
        }

        private static void BlowUpDepictionExecute(object sender, ExecutedRoutedEventArgs e)
        {
            throw new Exception();
        }

        private static void About(object sender, ExecutedRoutedEventArgs e)
        {
            // The same dialog is reused. It is attached and centered again when it is not shown or
            // has been detached from its parent.
            if (aboutDialog == null)
            {
                aboutDialog = new AboutDialog();
            }

            if (aboutDialog.IsShown != true || aboutDialog.Parent == null)
            {
                AddDialogToParent(aboutDialog, VisualAccess.MenuCanvas);
                aboutDialog.Center();
                aboutDialog.IsShown = true;
            }

            WebServiceFacade.QueueUsageMetric(MetricType.NavigateMenu, "About");
        }

        /// <summary>
        /// A WPF element can be a child of only one panel, and adding it to the same panel twice
        /// throws. The check lets the reused dialogs be shown again without that error.
        /// </summary>
        private static void AddDialogToParent(UIElement dialog, Panel parent)
        {
            if (!parent.Children.Contains(dialog))
            {
                parent.Children.Add(dialog);
            }
        }

        private static void Tutorials(object sender, ExecutedRoutedEventArgs e)
        {
            string addressString = "http://www.product-site.example/tutorials";
            // Opens the tutorials page in the browser and records a menu usage metric.
            ConnectivityService.OpenBrowserInOrderTo(addressString, "view tutorials");
            WebServiceFacade.QueueUsageMetric(MetricType.NavigateMenu, "Tutorials");
        }

        private void ShowMainMap(object sender, ExecutedRoutedEventArgs e)
        {
            window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.MainMapUi);
        }

        /// <summary>
        /// Returns false when the story has no region extent yet, which keeps Save and Save As
        /// disabled on the intro screens.
        /// </summary>
        private void RegionExtentNotNull(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (CommonData.Story.RegionExtent != null)
                e.CanExecute = true;
        }

        private void CanCreateNewRegions(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = canCreate;
        }

        /// <summary>
        /// Focusing the location box and selecting all its text lets the user type a new location
        /// over the old one at once.
        /// </summary>
        private void SetupSelectStoryScreen()
        {
            window.depictionLocationEditBox.Focus();
            window.depictionLocationEditBox.SelectAll();
        }

        private void OnHelp(object sender, ExecutedRoutedEventArgs e)
        {
            helpCommand.ExecuteCommand();
            WebServiceFacade.QueueUsageMetric(MetricType.NavigateMenu, "Help");

        }

        /// <summary>
        /// CanExecute reads the shared undo stack directly, so the Undo and Redo states follow it
        /// each time WPF asks for them again.
        /// </summary>
        private static void UndoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonData.DoUndoStack.CanUndo;
        }
        private static void OnUndo(object sender, ExecutedRoutedEventArgs e)
        {
            CommonData.DoUndoStack.Undo();
        }


        private static void RedoCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CommonData.DoUndoStack.CanRedo;
        }

        private static void OnRedo(object sender, ExecutedRoutedEventArgs e)
        {
            CommonData.DoUndoStack.Redo();
        }

        /// <summary>
        /// Does nothing when the user has turned tips off. Otherwise it creates a new view each
        /// time, attaches it to the menu canvas, and centers it horizontally 50 units from the top.
        /// </summary>
        public static void TipControl_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (TipControlViewModel.DoNotShowTipControl) return;
            var view = new TipControlView();
            var viewModel = new TipControlViewModel();
            view.DataContext = viewModel;
            AddDialogToParent(view, VisualAccess.MenuCanvas);
            view.CenterWidthAndGivenTop(50);
            view.IsShown = true;
        }

        private static void ShowToolbarExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (VisualAccess.VisualElementHolder.ElementsToolbar != null)
            {
                if (VisualAccess.VisualElementHolder.ElementsToolbar.ItemsSource == null || VisualAccess.VisualElementHolder.ElementsToolbar.Items.Count == 0)
                {
                    VisualAccess.VisualElementHolder.ElementsToolbar.ItemsSource = CommonData.ElementLibrarian.ElementsPlaceableByMouse();
                }

                if (VisualAccess.VisualElementHolder.ElementsToolbar.Visibility == Visibility.Visible)
                    VisualAccess.VisualElementHolder.ElementsToolbar.Visibility = Visibility.Collapsed;
                else
                    VisualAccess.VisualElementHolder.ElementsToolbar.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Only a "Prototypes" change reloads the toolbar from the librarian and refreshes the
        /// add-content element list. Other property names are ignored.
        /// </summary>
        private void ElementFactory_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName.Equals("Prototypes"))
            {
                //clear out the toolbar and reload it
                VisualAccess.VisualElementHolder.ElementsToolbar.ItemsSource = CommonData.ElementLibrarian.ElementsPlaceableByMouse();
                addContentActions.UpdateElementList();              
            }
        }

        private static void zoomIncreaseDecrease_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a boxed double. The canvas treats its value as the zoom step,
            // so one handler serves both zoom commands.
            var zoom = (double)e.Parameter;
            VisualAccess.WorldCanvas.Zoom(zoom);
        }
        private static void panLeft_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a boxed bool. It is passed through as the key-pan flag, which
            // tells the pan helper whether to use keyboard panning.
            var useKeyPan = (bool)e.Parameter;
            NavigationControlActions.moveViewport(PanDirection.Left, useKeyPan);
        }
        private static void panRight_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var useKeyPan = (bool)e.Parameter;
            NavigationControlActions.moveViewport(PanDirection.Right, useKeyPan);
        }
        private static void panUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var useKeyPan = (bool)e.Parameter;
            NavigationControlActions.moveViewport(PanDirection.Up, useKeyPan);
        }
        private static void panDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var useKeyPan = (bool)e.Parameter;
            NavigationControlActions.moveViewport(PanDirection.Down, useKeyPan);
        }

        /// <summary>
        /// Creates a region at fixed coordinates with the label "General Region" and a longRange of
        /// 90, compared with 0.2 for a typed location. Geocoding is skipped entirely.
        /// </summary>
        private void NewStoryWithoutLocation(object sender, ExecutedRoutedEventArgs e)
        {
            var depictionLocation = new LatitudeLongitude(41.38, -97.28);
            GoToCreateRegionFromGeoCoder("General Region", depictionLocation, 90);
        }

        /// <summary>
        /// The story is cleared before the input is checked, so an empty box still leaves the
        /// previous story cleared. Every exit path sets canCreate back to true, except the
        /// successful one: the new-story completion handlers do that later.
        /// </summary>
        private void NewStoryFromLocation(object sender, ExecutedRoutedEventArgs e)
        {
            window.invalidStoryLocationLabel.Text = string.Format("Preparing your {0} area...", UIAccess.Product.StoryName);
            window.invalidStoryLocationLabel.Visibility = Visibility.Visible;
            try
            {
                canCreate = false;
                CommonData.Story.ClearStory();
                var addressString = window.depictionLocationEditBox.Text.Trim();

                // For example, "   " trims to empty. The user sees the prompt, canCreate becomes
                // true again, and the finally block still resets the cursor.
                if (addressString.Equals(string.Empty))
                {
                    window.invalidStoryLocationLabel.Text = "Type in a location before clicking the \"Go to location\" button";
                    window.invalidStoryLocationLabel.Visibility = Visibility.Visible;
                    canCreate = true;
                    return;
                }
                Mouse.OverrideCursor = Cursors.Wait;
                // A new geocoder is built on every attempt. It combines the shared geocoding cache
                // with the two other geocoders passed in.
                DomainAccess.DepictionGeocoder = new DepictionGeocoder(CommonData.GeocodingCache, new LatLongGeoCoder(), new DepictionWebServiceGeocoder());
                var geoResults = DomainAccess.DepictionGeocoder.GeocodeAddress(addressString);

                // An invalid result shows its error message and enables creation again through
                // FailedToGeocode.
                if (!geoResults.IsValid)
                {
                    FailedToGeocode(geoResults.ErrorMessage);
                    return;
                }
                window.invalidStoryLocationLabel.Visibility = Visibility.Collapsed;
                // Only addresses that geocode successfully are added to the location log, which
                // AddPanelFromCode reads on the next start.
                UserSettingLists.AddUserLocationLogItem(addressString);
                GoToCreateRegionFromGeoCoder(addressString, geoResults.Position, .2);
            }
            catch (Exception ex)
            {   
                // Any exception is reported to ExceptionHandler with false, and its message is
                // shown in the location label so the user can try again.
                ExceptionHandler.HandleException(ex, false);
                FailedToGeocode(ex.Message);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        private void FailedToGeocode(string message)
        {
            window.invalidStoryLocationLabel.Text = message;
            window.invalidStoryLocationLabel.Visibility = Visibility.Visible;
            canCreate = true;
        }

        /// <summary>
        /// The loading screen is shown before the region command runs. Afterwards the title becomes
        /// the version string, " : ", and the address, so "Paris" gives "&lt;version&gt; : Paris".
        /// The next button is then enabled and the cursor reset.
        /// </summary>
        private void GoToCreateRegionFromGeoCoder(string addressString, LatitudeLongitude depictionLocation, double longRange)
        {

            window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.Loading);

            var command = new CreateRegionCommand(addressString, depictionLocation, longRange, Settings.Default.TilingSourceName);
            command.ExecuteCommand();
            window.Title = string.Format("{0} : {1}", DomainAccess.DepictionWithVersion, addressString);
            window.nextButton.IsEnabled = true;
            window.invalidStoryLocationLabel.Visibility = Visibility.Collapsed;
            Mouse.OverrideCursor = null;
        }

        private void DisplayAddContent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The Display* handlers unbox a bool parameter and set the panel's IsShown from it. A
            // missing or non-bool parameter makes them throw.
            var show = (bool)e.Parameter;
            window.addContent.IsShown = show;
            WebServiceFacade.QueueUsageMetric(MetricType.NavigateMenu, "Add content");
        }

        private void DisplayInteractions_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var show = (bool)e.Parameter;
            window.interactionsControl.IsShown = show;
        }

        private void DisplayManageContent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var show = (bool)e.Parameter;
            window.manageContent.IsShown = show;
            WebServiceFacade.QueueUsageMetric(MetricType.NavigateMenu, "Manage content");
        }

        private void DisplayFileManager_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var show = (bool)e.Parameter;
            window.fileMenu.IsShown = show;
        }

        private void DisplayHelpManager_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Toggles the help panel, then detaches it from whatever panel holds it before adding
            // it to the menu canvas. An element can have only one parent, so adding it without
            // removing it first would throw.
            window.helpControl.IsShown = !window.helpControl.IsShown.Value;
            if (window.helpControl.Parent is Panel)
            {
                ((Panel)window.helpControl.Parent).Children.Remove(window.helpControl);
            }
            window.helpControl.ResetTransform();

            window.MenuLayoutCanvas.Visibility = Visibility.Visible;
            window.MenuLayoutCanvas.Children.Add(window.helpControl);
            WebServiceFacade.QueueUsageMetric(MetricType.NavigateMenu, "Help menu");
        }
        private void DisplayDepictionMenu_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var show = (bool)e.Parameter;
            var state = Visibility.Visible;
            // Hidden keeps the menu's layout space while the menu is not drawn, unlike Collapsed.
            if (!show) state = Visibility.Hidden;
            window.DepictionMenu.Visibility = state;
        }

        private void DisplayDisplayContent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var show = (bool)e.Parameter;
            window.displayContent.IsShown = show;
            WebServiceFacade.QueueUsageMetric(MetricType.NavigateMenu, "Display content");
        }

        private void LoadSampleDepiction(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a SampleFile. IsThereSomethingToLoad keeps this command
            // disabled while the parameter is null.
            var loadCommand = new LoadStoryCommand(((SampleFile)e.Parameter).FilePath, true);
            loadCommand.StoryLoadDoneEvent += loadStory_StoryLoadDone;
            loadCommand.ExecuteCommand();
        }

        private void IsThereSomethingToLoad(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e.Parameter == null)
                e.CanExecute = false;
            else
                e.CanExecute = true;
        }

        private void ShowSampleDepictionScreen(object sender, ExecutedRoutedEventArgs e)
        {
            window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.ChooseExampleUi);
        }

        private void backToInitialChoiceScreen_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // With no parameter, the screen switches to welcome without touching the story. With
            // any parameter, a new story is started first, asking to save when the story needs it.
            if (e.Parameter == null)
                window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.WelcomeUi);
            else
            {
                bool needTosave = false;
                if (CommonData.Story != null)
                    needTosave = CommonData.Story.NeedSaving;

                var toExecute = new NewStoryCommand(needTosave, "Would you like to save before going to welcome screen?");
                toExecute.NewStoryReady += NewStoryCompleteToWelcomeScreen;
                toExecute.ExecuteCommand();
            }
        }

        private void CreateNewStory(object sender, ExecutedRoutedEventArgs e)
        {
            // Without a story there is nothing to save, so the prompt is skipped.
            bool needTosave = false;
            if (CommonData.Story != null)
                needTosave = CommonData.Story.NeedSaving;

            var toExecute = new NewStoryCommand(needTosave);
            toExecute.NewStoryReady += NewStoryComplete;
            toExecute.ExecuteCommand();
            WebServiceFacade.QueueUsageMetric(MetricType.NavigateMenu, "New story");
        }

        /// <summary>
        /// Both completion handlers count a Cancel answer to the save prompt as failure, even when
        /// Succeeded is true. On success they enable creation again and focus the location box, on
        /// the welcome screen and the set-area screen respectively.
        /// </summary>
        private void NewStoryCompleteToWelcomeScreen(CommandResult result)
        {
            bool succeeded = result.Succeeded;
            if (result.ReturnableResult is MessageBoxResult)
            {
                var boxResult = (MessageBoxResult)result.ReturnableResult;
                if (boxResult.Equals(MessageBoxResult.Cancel)) succeeded = false;
            }
            if (succeeded)
            {
                canCreate = true;
                window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.WelcomeUi);
                SetupSelectStoryScreen();
            }
        }

        private void NewStoryComplete(CommandResult result)
        {
            bool succeeded = result.Succeeded;
            if (result.ReturnableResult is MessageBoxResult)
            {
                var boxResult = (MessageBoxResult)result.ReturnableResult;
                if (boxResult.Equals(MessageBoxResult.Cancel)) succeeded = false;
            }
            if (succeeded)
            {
                canCreate = true;
                window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.SetAreaUi);
                SetupSelectStoryScreen();
            }

        }

        private void SaveStory(object sender, ExecutedRoutedEventArgs e)
        {
            // SaveAsStory differs only in passing true to the same command.
            var toExecute = new SaveStoryCommand(false);
            toExecute.ExecuteCommand();
        }

        private void SaveAsStory(object sender, ExecutedRoutedEventArgs e)
        {
            var toExecute = new SaveStoryCommand(true);
            toExecute.ExecuteCommand();
        }

        private void LoadStory(object sender, ExecutedRoutedEventArgs e)
        {
            // Passes the current NeedSaving state, so the load dialog can offer to save the open
            // story first.
            var toExecute = new LoadStoryDialogCommand(CommonData.Story.NeedSaving);
            toExecute.StoryLoadDone += loadStory_StoryLoadDone;
            toExecute.ExecuteCommand();            
        }     

        /// <summary>
        /// After a successful load the story is marked as saved and the map is shown. A failure
        /// whose result is MessageBoxResult.Cancel leaves the current screen as it is. Any other
        /// failure goes back to welcome.
        /// </summary>
        private void loadStory_StoryLoadDone(CommandResult result)
        {
            if (result.Succeeded)
            {
                CommonData.Story.NeedSaving = false;          
                window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.MainMapUi);
            }
            else if (!Equals(result.ReturnableResult, MessageBoxResult.Cancel))
                window.SetIntroScreenTo(DepictionMainWindow.IntroScreens.WelcomeUi);
        }

        /// <summary>
        /// Runs the shared print sequence. PrintCanExecute keeps this command disabled while that
        /// sequence is busy.
        /// </summary>
        private static void PrintExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            PrintDialogActions.DoPrintSequence();
            WebServiceFacade.QueueUsageMetric(MetricType.NavigateMenu, "Print");
        }

        private static void OnSettings(object sender, ExecutedRoutedEventArgs e)
        {
            var toExecute = new ChangeSettingsCommand();
            toExecute.ExecuteCommand();
            WebServiceFacade.QueueUsageMetric(MetricType.NavigateMenu, "Settings");
        }

        private static void PublishToWeb_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A new view and view model are created for each publish. Only the placement on the
            // menu canvas is shared with the other dialogs.
            var view = new PublishToWebView();
            var viewModel = new PublishToWebViewModel();
            view.DataContext = viewModel;
            AddDialogToParent(view, VisualAccess.MenuCanvas);
            view.Center();
            view.IsShown = true;
        }

        private void Exit(object sender, ExecutedRoutedEventArgs e)
        {
            // Exiting goes through window.Close, so the save and update prompts in
            // DepictionWindow_Closing still run.
            window.Close();
        }

        private static void PrintCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            if (!PrintDialogActions.Busy && CommonData.Story.RegionExtent != null)
                e.CanExecute = true;
        }

        private static void ShowLicenseInfo(object sender, ExecutedRoutedEventArgs e)
        {
            // In trial mode the browser opens the purchase page instead of showing the license
            // dialog.
            if (VersionForUi.Instance.IsTrialMode)
            {
                //ask for purchase!
                ConnectivityService.OpenBrowserInOrderTo("http://www.product-site.example/purchase", "buy a copy of Depiction");                
            }
            else
            {
                if (licenseDialog == null)
                {
                    licenseDialog = new LicenseDialog();
                }
                AddDialogToParent(licenseDialog, VisualAccess.MenuCanvas);
                licenseDialog.Center();
                licenseDialog.IsShown = true;
            }
        }

        private void RenewLicense(object sender, ExecutedRoutedEventArgs e)
        {
            licenseMgr.RenewLicense();
        }

        private void DeactivateLicense(object sender, ExecutedRoutedEventArgs e)
        {
            // The window closes only when deactivation reports success. That close still goes
            // through DepictionWindow_Closing.
            if (licenseMgr.DeactivateLicense())
                DomainAccess.DepictionWindow.Close();
        }

        private void UpdateStart(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting the flag before closing sends the closing handler down the
            // update-confirmation path, and then through CloseOrUpdateAfterSave to the updater
            // client.
            updateDialog.doUpdate = true;
            window.Close();
        }

        private static void Update(object sender, ExecutedRoutedEventArgs e)
        {
            if (updateDialog == null)
            {
                updateDialog = new UpdateDialog();
            }
            // The flag is cleared each time the dialog opens, so an update only runs when the
            // start-update command sets it again.
            updateDialog.doUpdate = false;
            AddDialogToParent(updateDialog, VisualAccess.MenuCanvas);
            updateDialog.Center();
            updateDialog.IsShown = true;
        }




        private static void SetDomainAccessOptionProperties()
        {
            // Reload discards the cached setting values and reads them again from storage, so the
            // values copied below are the saved ones.
            Settings.Default.Reload();
            CommonData.depictionAccessInternalHandle.UserConfigurableProperties.TilingSourceName = Settings.Default.TilingSourceName;
            CommonData.depictionAccessInternalHandle.UserConfigurableProperties.ZoomAboutCenter = Settings.Default.ZoomAboutCenter;
            CommonData.depictionAccessInternalHandle.UserConfigurableProperties.MeasurementSystemAndScale =Settings.Default.MeasurementSystemAndScale;
            CommonData.depictionAccessInternalHandle.UserConfigurableProperties.Precision = Settings.Default.Precision;
            CommonData.depictionAccessInternalHandle.UserConfigurableProperties.LatitudeLongitudeFormat =Settings.Default.LatitudeLongitudeFormat;
            CommonData.depictionAccessInternalHandle.UserConfigurableProperties.LatitudeLongitudeSeparator =Settings.Default.LatitudeLongitudeSeparator;
            CommonData.depictionAccessInternalHandle.UserConfigurableProperties.ProxyPassword = Settings.Default.ProxyPassword;
            CommonData.depictionAccessInternalHandle.UserConfigurableProperties.ProxyUserName = Settings.Default.ProxyUserName;
        }





        private static void OnApplicationExit(object sender, ExitEventArgs e)
        {
            // Pending finalizers are allowed to finish before the instance temp folder is removed.
            GC.WaitForPendingFinalizers();
            TemporaryFolderCleanupService.RemoveInstanceTempFolder();
        }

        private static void LoadAddins()
        {
            // Also used by RebuildAddinsExecute, which initializes the repository again and lists
            // the available add-ins.
            AddinRepository.Initialize(true);
        }

        private static void LiveEmailReportReaderAdded(IDataRequestViewInternal liveReportReader)
        {
            UIAccess.ExistingLiveReports.Add(liveReportReader);
        }

        private static void LiveEmailReportReaderRemoved(IDataRequestViewInternal liveReportReader)
        {
            // When a removal arrives off the UI thread, this method queues itself on the UI
            // dispatcher with the same argument and returns, so the list is only changed on the UI
            // thread. Before the dispatcher is set, the removal runs directly on the calling
            // thread.
            if(CommonData.depictionAccessInternalHandle.ForegroundThreadDispatcher != null && !CommonData.depictionAccessInternalHandle.ForegroundThreadDispatcher.CheckAccess())
            {
                CommonData.depictionAccessInternalHandle.ForegroundThreadDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<IDataRequestViewInternal>(LiveEmailReportReaderRemoved), liveReportReader);
                return;
            }
            UIAccess.ExistingLiveReports.Remove(liveReportReader);
        }

        

        /// <summary>
        /// Choosing a toolbar item that is an IElementInternal adds it to the vellum through
        /// AddElementToVellumCommand. Other senders and item types are ignored.
        /// </summary>
        private static void ElementsToolbar_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var lb = sender as System.Windows.Controls.ListBox;
            if(lb != null)
            {
                var toAdd = lb.SelectedItem as IElementInternal;
                if(toAdd != null)
                {
                    var command = new AddElementToVellumCommand(toAdd, true);
                    command.ExecuteCommand();
                }
            }
        }
    }
}
