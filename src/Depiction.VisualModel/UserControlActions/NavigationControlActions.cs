/*
 * Handles the map navigation control. Its pan, zoom and center events move or scale the world
 * canvas through VisualAccess.WorldCanvas, and holding either Ctrl key makes each pan or zoom step
 * finer. The constructor also fills the control's tiling source list from the installed tilers and
 * preselects the configured source. When the selection changes, the new choice is stored in the
 * user settings and the matching tile provider is applied to the canvas.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.UI.Core;
using Depiction.UI.Core.MapNavigation;
using Depiction.UIElements.CustomControls;
using Depiction.VisualModel.Command;
using Depiction.TileProvider.HostView;
using Depiction.DomainModel.Repository;
using Depiction.VisualModel.Properties;
using System.Collections.Generic;

namespace Depiction.VisualModel.UserControlActions
{
    public class NavigationControlActions
    {
        private readonly NavigationControl navControl;

        public NavigationControlActions(NavigationControl navControl)
        {
            this.navControl = navControl;
            navControl.TranslateRight += navControl_TranslateRight;
            navControl.TranslateLeft += navControl_TranslateLeft;
            navControl.TranslateUp += navControl_TranslateUp;
            navControl.TranslateDown += navControl_TranslateDown;
            navControl.Zoom += navControl_Zoom;
            navControl.UnZoom += navControl_UnZoom;
            navControl.MouseTracker = UICoreHelpers.MouseTracker;
            navControl.Center += navControl_Center;

            // Maps each display name to a tiler key, starting with a None entry whose key NoTiling
            // names no installed tiler; source names become dictionary keys, so they must be
            // distinct for Add to succeed.
            var tilingSources = new Dictionary<string, string> { { "None", "NoTiling" } };
            foreach (var tiler in AddinRepository.InstalledTilers)
            {
                tilingSources.Add(tiler.Value.SourceName, tiler.Key);
            }
            navControl.TilingSources = tilingSources;
            navControl.SelectedTilingSource = DepictionAccess.UserConfigurableProperties.TilingSourceName;
            navControl.TilingSourceChanged += control_TilingSourceChanged;
        }

        /// <summary>
        /// Takes a tiler key, that is, one of the values of the TilingSources dictionary, just as
        /// the constructor does with the configured name.
        /// </summary>
        public void SetTileSource(string tileSource)
        {
            navControl.SelectedTilingSource = tileSource;
        }

        /// <summary>
        /// Ignores changes that do not add exactly one item. The selected pair's Value is the tiler
        /// key, and it is saved both to the runtime user properties and to the persisted Settings.
        /// TryGetValue leaves the provider null for a key with no installed tiler, such as
        /// NoTiling, and that null is passed to SetTileProvider.
        /// </summary>
        private static void control_TilingSourceChanged(object sender, SelectionChangedEventArgs e)
        {
            var control = (NavigationControl) sender;

            var addedItems = e.AddedItems;
            if (addedItems.Count != 1) return;

            var selectedItem = (System.Collections.Generic.KeyValuePair<string, string>) addedItems[0];
            var selectedKey = selectedItem.Value;
            DepictionAccess.UserConfigurableProperties.TilingSourceName = selectedKey;
            Settings.Default.TilingSourceName = selectedKey;
            TileProviderHostView foundTileProvider;
            AddinRepository.InstalledTilers.TryGetValue(selectedKey, out foundTileProvider);
            VisualAccess.WorldCanvas.SetTileProvider(foundTileProvider);
            Settings.Default.Save();
        }

        /// <summary>
        /// Does nothing until the story has a region extent; otherwise it jumps the canvas to the
        /// extent's center.
        /// </summary>
        private static void navControl_Center()
        {
            if (CommonData.Story.RegionExtent == null)
                return;
            var newLocation = new LatitudeLongitude(CommonData.Story.RegionExtent.Center.Latitude,
                                                    CommonData.Story.RegionExtent.Center.Longitude);
            var command = new JumpWorldCanvasToLocationCommand(newLocation);
            command.ExecuteCommand();
        }

        /// <summary>
        /// Scales about the view center by a factor below 1; with Ctrl held, the factor is much
        /// closer to 1, giving a finer step.
        /// </summary>
        private static void navControl_UnZoom()
        {
            double zoomFactor = 0.8181818181818181;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                zoomFactor = 0.9782608695652174;
            }
            VisualAccess.WorldCanvas.ZoomAboutCenter(zoomFactor);
        }

        /// <summary>
        /// Mirror of navControl_UnZoom, using factors above 1.
        /// </summary>
        private static void navControl_Zoom()
        {
            double zoomFactor = 1.2222222222222223;
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                zoomFactor = 1.0222222222222221;
            }
            VisualAccess.WorldCanvas.ZoomAboutCenter(zoomFactor);
        }

        private static void navControl_TranslateDown()
        {
            var minor = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            moveViewport(PanDirection.Down, minor);
        }

        private static void navControl_TranslateUp()
        {
            var minor = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            moveViewport(PanDirection.Up, minor);
        }

        private static void navControl_TranslateLeft()
        {
            var minor = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            moveViewport(PanDirection.Left, minor);
        }

        private static void navControl_TranslateRight()
        {
            var minor = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            moveViewport(PanDirection.Right, minor);
        }

        /// <summary>
        /// Uses Collapsed rather than Hidden, so the control takes no layout space while it is not
        /// shown.
        /// </summary>
        public void ShowControl(bool add)
        {
            if (add)
                navControl.Visibility = Visibility.Visible;
            else
                navControl.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Shifts the world translation by 50 units on one axis, or by 5 when minor is set. Left
        /// and Up add positive offsets, while Right and Down add negative ones; for example, Right
        /// with Ctrl held gives (-5, 0). A direction outside the four cases does nothing.
        /// </summary>
        public static void moveViewport(PanDirection direction, bool minor)
        {
            double deltaX = 50;
            double deltaY = 50;
            if (minor)
            {
                deltaY /= 10;
                deltaX /= 10;
            }

            switch (direction)
            {
                case PanDirection.Up:
                    VisualAccess.WorldCanvas.IncrementWorldTranslationTransform(0, deltaY);
                    break;
                case PanDirection.Down:
                    VisualAccess.WorldCanvas.IncrementWorldTranslationTransform(0, -deltaY);
                    break;
                case PanDirection.Left:
                    VisualAccess.WorldCanvas.IncrementWorldTranslationTransform(deltaX, 0);
                    break;
                case PanDirection.Right:
                    VisualAccess.WorldCanvas.IncrementWorldTranslationTransform(-deltaX, 0);
                    break;
            }
        }
    }
}
