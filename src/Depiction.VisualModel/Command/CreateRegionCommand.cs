/*
 * Starts a new region. It jumps the world canvas to a position and scale, picks a tile source and
 * shows a region selector. It then waits for the selector to report a bounding box. At that point
 * it resets the story's interaction rules and prototypes, restarts the shared Router, and records
 * the region extent. If the internet is reachable, it fetches quickstart data on a static
 * BackgroundWorker that shows a dialog on the foreground dispatcher. Two static helpers check a
 * proposed box for size and validity.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.ValueObject;
using Depiction.DomainModel;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Repository;
using Depiction.DomainModel.Interaction;
using Depiction.DomainModel.WebService;
using Depiction.Resources;
using Depiction.TileProvider.HostView;
using Depiction.UI.Core;
using Depiction.VisualModel.DialogActions;
using Depiction.API.Service;
using Depiction.UIElements;
using Depiction.UIElements.CommandAccess;
using Depiction.API;
using Depiction.VisualModel.UserControlActions;
using CommonData = Depiction.Core.CommonData;

namespace Depiction.VisualModel.Command
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class CreateRegionCommand : AbstractBaseCommand
    {
        /// <summary>
        /// Static and replaced on each region creation, so it always refers to the most recently
        /// started quickstart fetch; DoWork reads its CancellationPending.
        /// </summary>
        public static BackgroundWorker quickStartThread = new BackgroundWorker();
        string tilingSource;
        string address; //address to geocode
        LatitudeLongitude position; //position to jump to
        double longRange; //amount to jump the default worldCanvas
        /// <summary>
        /// Set by GoToGeocodedLocation; RegionCreated and MakeRegionSelectorVisible depend on it,
        /// so they must not run before it.
        /// </summary>
        RegionSelectorControlActions regionSelectorControl;
        public string TilingSource
        {
            set
            {
                tilingSource = value;
            }
            get
            {
                return tilingSource;
            }
        }

        public CreateRegionCommand(string address, LatitudeLongitude position, double longRange, string tilingSource)
        {
            TilingSource = tilingSource;
            this.address = address;
            this.position = position;
            this.longRange = longRange;
        }

        protected override CommandResult Execute()
        {
            // Execute only sets up the selector; the heavy work happens later, when the selector
            // raises RegionCreated.
            GoToGeocodedLocation();

            return new CommandResult(true);
        }

        private void GoToGeocodedLocation()
        {
            JumpWorldCanvasToLocationAndScaleCommand jumpToLocationCommand = new JumpWorldCanvasToLocationAndScaleCommand(longRange, position);
            jumpToLocationCommand.ExecuteCommand();

            // The address string is used only as the selector's region name; nothing here geocodes
            // it.
            regionSelectorControl = new RegionSelectorControlActions(VisualAccess.MenuCanvas, VisualAccess.ScreenPixelConverter) { RegionName = address };

            regionSelectorControl.RegionCreated += new Action<BoundingBox>(RegionCreated);

            TileProviderHostView tileProvider;

            string defaultTilingSourceName = "OpenStreetMapTiler";
            // A "NoTiling" setting is replaced with the default tiler so the user sees map tiles
            // while choosing a region.
            if (DepictionAccess.UserConfigurableProperties.TilingSourceName.Equals("NoTiling"))
            {
                // if there is no tiler set then set one that the user can see
                DepictionAccess.UserConfigurableProperties.TilingSourceName = defaultTilingSourceName;
            }
            // If the configured tiler is not installed, the setting falls back to "NoTiling" and
            // the canvas keeps its current provider. For example, a saved name for a removed
            // add-in ends up as "NoTiling".
            if (AddinRepository.InstalledTilers.TryGetValue(DepictionAccess.UserConfigurableProperties.TilingSourceName, out tileProvider))
            {
                VisualAccess.VisualElementHolder.NavigationControlActions.SetTileSource(DepictionAccess.UserConfigurableProperties.TilingSourceName);
                VisualAccess.WorldCanvas.SetTileProvider(tileProvider);
            }
            else
            {
                DepictionAccess.UserConfigurableProperties.TilingSourceName = "NoTiling";
                VisualAccess.VisualElementHolder.NavigationControlActions.SetTileSource(DepictionAccess.UserConfigurableProperties.TilingSourceName);
            }

            MakeRegionSelectorVisible();

            VisualAccess.VisualElementHolder.NavigationControlActions.ShowControl(true);
        }

        /// <summary>
        /// Runs when the user confirms a region, and rebuilds the story's runtime state around it.
        /// </summary>
        private void RegionCreated(BoundingBox boundingBox)
        {
            if (VisualAccess.VisualElementHolder.ElementsToolbar != null)
            {
                // The toolbar is refilled with the elements that can be placed by mouse, then
                // collapsed.
                VisualAccess.VisualElementHolder.ElementsToolbar.ItemsSource = Depiction.Core.CommonData.ElementLibrarian.ElementsPlaceableByMouse();

                VisualAccess.VisualElementHolder.ElementsToolbar.Visibility = Visibility.Collapsed;
            }
            DepictionRoutedCommands.ShowMainMapScreen.Execute(null, VisualAccess.DepictionWindow);

            InteractionsLibrary interactionsLibrary = new InteractionsLibrary();
            // Existing rules are cleared before the merged library rules load, so rules from a
            // previous region are not kept alongside the new ones.
            CommonData.Story.InteractionRuleRepository.Clear();
            CommonData.Story.InteractionRuleRepository.LoadRules(interactionsLibrary.MergedInteractions);
            CommonData.Story.PrototypeRepository.LoadAllPrototypesFromLibrary();
            // Any running Router is cancelled before it is replaced, so only one router works on
            // the story's repositories at a time.
            if (DomainAccess.Router != null)
                DomainAccess.Router.CancelAsync();
            DomainAccess.Router = new Router(CommonData.Story.ElementRepository, CommonData.Story.InteractionRuleRepository);
            DomainAccess.Router.BeginAsync();
            // The activity widget is reconnected after the new Router is assigned, so it follows
            // the current router rather than the cancelled one.
            VisualAccess.ConnectActivityWidgetToRouter();
            CommonData.Story.RegionExtent = boundingBox;
            VisualAccess.WorldCanvas.AddBoundingBoxVisual(boundingBox);
            VisualAccess.ClearQuickstartData();

            if (ConnectivityService.IsInternetAvailable)
            {
                //Asynchronously retrieve quickstart data
                quickStartThread = new BackgroundWorker();
                quickStartThread.DoWork += new DoWorkEventHandler(quickStartThread_DoWork);
                quickStartThread.RunWorkerCompleted += quickStartThread_RunWorkerCompleted;
                quickStartThread.WorkerSupportsCancellation = true;
                quickStartThread.RunWorkerAsync();

                // After the fetch starts, the handler is detached so later selector events do not
                // rebuild the region through this instance; when offline it stays attached.
                regionSelectorControl.RegionCreated -= new Action<BoundingBox>(RegionCreated);
            }
            else
            {
                DepictionAccess.NotificationService.SendNotification(StringConstants.CouldNotRetrieveQuickstartData);
            }
        }

        /// <summary>
        /// Runs on the worker thread. The first call, with null, opens the dialog before any data
        /// exists, and the same dialog is opened again with the fetched items unless the fetch was
        /// cancelled.
        /// </summary>
        static void quickStartThread_DoWork(object sender, DoWorkEventArgs e)
        {
            ShowQuickStartDialog(null);

            var timeStart = DateTime.Now;
            QuickstartItem[] quickStartData = VisualAccess.GetQuickstartData();

            // The geocoder is built from the same quickstart items that the dialog shows.
            DomainAccess.DepictionGeocoder = VisualAccess.GetDepictionGeocoder(quickStartData);

            var timeToInitialize = DateTime.Now - timeStart;

            //Have thread sleep for at least three seconds to ensure our "Loading" popup has a chance to display...
            //(if it takes longer than 3 seconds to initialize geocoder / get regions, oh well...we just won't show it)
            if (timeToInitialize.TotalMilliseconds < 3000)
                System.Threading.Thread.Sleep(3000 - (int)timeToInitialize.TotalMilliseconds);

            if (!quickStartThread.CancellationPending)
                ShowQuickStartDialog(quickStartData);
        }

        static void quickStartThread_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // the list could not be had: say so, and show the loading dialog empty, as when the service can't be reached
            if (e.Error != null && !((BackgroundWorker)sender).CancellationPending)
            {
                DepictionAccess.NotificationService.SendNotification(StringConstants.CouldNotRetrieveQuickstartData);
                ShowQuickStartDialog(new QuickstartItem[0]);
            }
        }

        /// <summary>
        /// Re-posts itself to the foreground dispatcher when called from another thread, because
        /// the dialog is a UI object. On the UI thread, or with no dispatcher set, it constructs
        /// the dialog actions directly.
        /// </summary>
        private static void ShowQuickStartDialog(QuickstartItem[] quickStartData)
        {
            if ((DepictionAccess.ForegroundThreadDispatcher != null) && (!DepictionAccess.ForegroundThreadDispatcher.CheckAccess()))
                DepictionAccess.ForegroundThreadDispatcher.BeginInvoke(DispatcherPriority.Normal, new Action<QuickstartItem[]>(ShowQuickStartDialog), quickStartData);
            else
                new QuickstartDataSelectorActions(quickStartData);
        }

        /// <summary>
        /// Returns false only when the user declines after a warning. The box area is approximated
        /// as the top-left to top-right distance times the top-left to bottom-left distance, in
        /// metres.
        /// </summary>
        public static bool VerifyLargeRegionArea(BoundingBox box)
        {
            double sqMileMaxBeforeWarning = 15000;
            // 15000 square miles at 1609 m per mile gives 15000 × 1609 × 1609 ≈ 3.88e10 square
            // metres.
            double metersMaxBeforeWarning = sqMileMaxBeforeWarning * 1609 * 1609;

            LatitudeLongitude topLeft = box.TopLeft;
            LatitudeLongitude topRight = box.TopRight;
            LatitudeLongitude bottomLeft = box.BottomLeft;
            double width = topLeft.DistanceTo(topRight, MeasurementSystemAndScale.Metric); //in meters
            double height = topLeft.DistanceTo(bottomLeft, MeasurementSystemAndScale.Metric);

            double area = width * height;
            bool continueWithRegion = true;

            // For example, a 250 km by 200 km box is 5e10 square metres, which is above the limit,
            // so the Yes/No prompt appears.
            if (area > metersMaxBeforeWarning)
            {
                var result = DepictionMessageBox.Show(string.Format("Your {1} area exceeds {0} sq miles. Loading elevation or road network data sources for such a large area is not recommended, since it is likely to cause {2} to fail due to system memory limitations.\n\n Would you like to continue using this region?", sqMileMaxBeforeWarning, UIAccess.Product.StoryName, UIAccess.Product.ProductName), "Large region warning", MessageBoxButton.YesNo);

                if (result.Equals(MessageBoxResult.No))
                    continueWithRegion = false;
            }

            return continueWithRegion;
        }

        private void MakeRegionSelectorVisible()
        {
            // The visual is added only if absent, so running the command twice does not add it to
            // the canvas twice.
            if (!regionSelectorControl.HostCanvas.Children.Contains(regionSelectorControl.RegionSelectorVisual))
                regionSelectorControl.HostCanvas.Children.Add(regionSelectorControl.RegionSelectorVisual);

            regionSelectorControl.HostCanvas.Visibility = Visibility.Visible;

            // The selector is sized to half the host canvas. Its geographic position is taken from
            // the point a quarter of the way into the world canvas's parent. When both are the
            // same size, the selector is centred; for an 800×600 view it is 400×300 at pixel
            // (200,150).
            regionSelectorControl.RegionSelectorVisual.Height = regionSelectorControl.HostCanvas.ActualHeight / 2;
            regionSelectorControl.RegionSelectorVisual.Width = regionSelectorControl.HostCanvas.ActualWidth / 2;

            regionSelectorControl.GeoPosition = VisualAccess.ScreenPixelConverter.GeoCanvasToWorld(new Point(((Panel)VisualAccess.WorldCanvas.Parent).ActualWidth / 4, ((Panel)VisualAccess.WorldCanvas.Parent).ActualHeight / 4));

            regionSelectorControl.RegionSelectorVisual.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Checks that the box has positive height and width, then that it lies inside
        /// CommonData.WorldLatLongBoundingBox. Each failure notifies the user and returns false.
        /// </summary>
        public static bool VerifyValidRegionArea(BoundingBox boundingBox)
        {
            // Equal edges count as invalid too, so a zero-height or zero-width box is rejected
            // here.
            if (boundingBox.Top <= boundingBox.Bottom || boundingBox.Right <= boundingBox.Left)
            {
                CommonData.depictionAccessInternalHandle.NotificationService.SendNotificationDialog(string.Format("The {0} area is less than zero.  Please make the area larger.", UIAccess.Product.StoryName));
                return false;
            }

            var worldBoundingBox = CommonData.WorldLatLongBoundingBox;
            if (boundingBox.Right > worldBoundingBox.Right ||
                boundingBox.Left < worldBoundingBox.Left ||
                boundingBox.Top > worldBoundingBox.Top ||
                boundingBox.Bottom < worldBoundingBox.Bottom)
            {
                CommonData.depictionAccessInternalHandle.NotificationService.SendNotificationDialog(
                    string.Format("The {0} area you have selected is not valid.  Make sure it does not go beyond 85 degrees north or south or beyond 180 degrees west or east.", UIAccess.Product.StoryName));
                return false;
            }
            return true;
        }
    }
}
