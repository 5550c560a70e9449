/*
 * Extends the draggable world canvas with revealer command bindings, a country-outline layer and
 * right-click context menus. On Loaded it adds the command bindings and inserts the outline layer
 * once, binding that layer's scale to UserScale. SetMapOffset moves the outlines the opposite way
 * to the map. A right click runs in two steps. Button-down hit-tests the click point and collects
 * the elements and annotations under it. Button-up turns the point into a latitude and longitude,
 * passes both lists to BuildContextMenuCommand and then empties them. A separate
 * ContextMenuOpening path opens the global menu when the story has a region. Scale changes push
 * the new one-pixel size to every annotation.
 */
using System.Windows.Input;
using System.Windows.Media;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core.RevealerStuff;
using Depiction.UIElements;
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Controls;
using Depiction.UI.Core.Interface;
using Depiction.VisualModel.Command;
using Depiction.VisualModel.Command.RevealerCommand;
using Depiction.VisualModel.Factory;
using Depiction.ViewModel;
using Depiction.UIElements.ViewDialogs;
using System.Windows.Data;

namespace Depiction.VisualModel.WpfOverrides
{
    public class DepictionCanvasVisualModelHack : DraggableElementAddCanvas
    {
        /// <summary>
        /// Set on right button down and read on button up and in ContextMenuOpening; the global
        /// menu clears it once it has run.
        /// </summary>
        private bool showMenus;
        private readonly List<IElementInternal> elementsHit = new List<IElementInternal>();
        private readonly List<IAnnotationElement> annotationsHit = new List<IAnnotationElement>();
        /// <summary>
        /// Added to Children only while it has no parent, so repeated Loaded events do not add it
        /// twice.
        /// </summary>
        WorldOutlineItemsControl countryOutlines = new WorldOutlineItemsControl();
        public DepictionCanvasVisualModelHack()
        {
            PreviewMouseRightButtonUp += DepictionCanvasVisualModelHack_PreviewMouseRightButtonUp;
            MouseRightButtonDown += DepictionCanvasVisualModelHack_MouseRightButtonDown;
            ScaleChanged += DepictionCanvasVisualModelHack_ScaleChanged;

            Loaded += DepictionCanvasVisualModelHack_Loaded;
        }

        /// <summary>
        /// Does nothing when the command parameter is not a revealer.
        /// </summary>
        private static void RunOnRevealer(ExecutedRoutedEventArgs args, Func<IRevealer, AbstractBaseCommand> command)
        {
            var revealer = args.Parameter as IRevealer;
            if (revealer == null) return;
            command(revealer).ExecuteCommand();
        }

        void DepictionCanvasVisualModelHack_Loaded(object sender, RoutedEventArgs e)
        {
            // A revealer's hide, maximize and pin buttons run the revealer commands; these bindings
            // come first, so they answer before RevealerUICommands' own. The pin binding can execute
            // only on a moveable revealer: unpinning falls through to RevealerUICommands.ToggleMoveable.
            CommandBindings.Add(new CommandBinding(RevealerUICommands.HideRevealer, (s, args) => RunOnRevealer(args, r => new HideRevealerCommand(r))));
            CommandBindings.Add(new CommandBinding(RevealerUICommands.MaximizeRevealer, (s, args) => RunOnRevealer(args, r => new MaximizeRevealerCommand(r))));
            CommandBindings.Add(new CommandBinding(RevealerUICommands.ToggleMoveable, (s, args) => RunOnRevealer(args, r => new AnchorRevealerCommand(r)),
                                                   (s, args) => args.CanExecute = args.Parameter is IRevealer && ((IRevealer)args.Parameter).Moveable));
            RevealerUICommands.BindCommandsToWindow(this);

            if (countryOutlines.Parent == null)
            {
                Binding binding = new Binding("UserScale") {Source = this};
                countryOutlines.SetBinding(WorldOutlineItemsControl.WorldScaleProperty, binding);
                countryOutlines.Name = "CountryOutlines";
                Children.Add(countryOutlines);
            }
        }

        /// <summary>
        /// The outline layer moves against the map offset: an offset of (200, 50) puts the
        /// outlines' translate at (-200, -50). This happens only when the outline layer has a
        /// WorldOutlineBackdropViewModel as its DataContext.
        /// </summary>
        public override void SetMapOffset(double xOffset, double yOffset)
        {
            WorldOutlineBackdropViewModel viewModel = countryOutlines.DataContext as WorldOutlineBackdropViewModel;
            if (viewModel != null)
            {
                viewModel.OffsetTransform.X = -xOffset;
                viewModel.OffsetTransform.Y = -yOffset;
            }
            base.SetMapOffset(xOffset, yOffset);
        }

        public void SetOutlineViewDataContext(WorldOutlineBackdropViewModel viewModel)
        {
            countryOutlines.DataContext = viewModel;
        }

        /// <summary>
        /// Mouse tracker location sources are cleared before the base canvas data is cleared, and a
        /// full garbage collection is then forced.
        /// </summary>
        public override void ClearWorldCanvasData()
        {
            UI.Core.Entity.MouseTracker.ClearLocationInfoSources();
            base.ClearWorldCanvasData();

            GC.Collect();
        }

        /// <summary>
        /// A user setting decides whether zooming keeps the view centre fixed or the point under
        /// the mouse.
        /// </summary>
        public override void Zoom(double zoomFactor)
        {
            if (CommonData.depictionAccessInternalHandle.UserConfigurableProperties.ZoomAboutCenter)
                ZoomAboutCenter(zoomFactor);
            else
                ZoomAboutMouse(zoomFactor);

        }

        void DepictionCanvasVisualModelHack_ScaleChanged(IScaleTransCanvas canvas)
        {
            if (CommonData.Story.Annotations == null)
                return;
            foreach (AnnotationElement annotation in CommonData.Story.Annotations)
            {
                // Each annotation gets the reciprocal of the canvas's inverse scale: an
                // InverseScale of 0.25 gives 4.
                annotation.CurrentOnePixelInWorldCanvasCoordinates = 1.0/canvas.InverseScale;
            }
        }

        /// <summary>
        /// Menus are suppressed only when Dragger was not focused and a ZOI edit hints dialog
        /// exists and is showing. Dragger then takes focus. A click made while Dragger already has
        /// focus always builds the menus.
        /// </summary>
        void DepictionCanvasVisualModelHack_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            showMenus = true;
            if (Dragger.IsFocused == false)
            {
                if (zoiEditHintsDialog == null)
                {
                    showMenus = true;
                }
                else
                {
                    if (zoiEditHintsDialog.IsShown.Value)
                        showMenus = false;
                }
                Dragger.Focus();
            }
            if (showMenus)
                ConstructContextMenus(e);
        }

        void DepictionCanvasVisualModelHack_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (showMenus == true)
                ShowContextMenus(e);
        }
        /// <summary>
        /// A null filter with a callback that always continues visits every visual under the point,
        /// so stacked elements are all collected.
        /// </summary>
        public void ConstructContextMenus(MouseButtonEventArgs e)
        {
            Point mousePosition = e.GetPosition(this);
            VisualTreeHelper.HitTest(this, null, ElementContextMenuCallBack, new PointHitTestParameters(mousePosition));
        }

        /// <summary>
        /// A transparent background, unlike a null one, makes the parent grid hit-testable, so
        /// clicks on empty map areas reach these handlers. Nothing is hooked when the parent is not
        /// a Grid.
        /// </summary>
        public void EnableContextMenu()
        {
            Grid grid = Parent as Grid;

            if (grid == null)
                return;

            grid.Background = Brushes.Transparent;

            grid.ContextMenuOpening += DepictionCanvasVisualModelHack_ContextMenuOpening;
            ContextMenuOpening += DepictionCanvasVisualModelHack_ContextMenuOpening;
            grid.MouseRightButtonDown += Grid_MouseRightButtonDown;
            grid.PreviewMouseRightButtonUp += Grid_PreviewMouseRightButtonUp;
        }

        /// <summary>
        /// Removes exactly the four handlers that EnableContextMenu adds.
        /// </summary>
        public void DisableContextMenu()
        {
            Grid grid = Parent as Grid;

            if (grid == null)
                return;

            grid.ContextMenuOpening -= DepictionCanvasVisualModelHack_ContextMenuOpening;
            ContextMenuOpening -= DepictionCanvasVisualModelHack_ContextMenuOpening;
            grid.MouseRightButtonDown -= Grid_MouseRightButtonDown;
            grid.PreviewMouseRightButtonUp -= Grid_PreviewMouseRightButtonUp;
        }

        // A right click on an empty part of the map lands on the map's panel, under the canvas's
        // layers: it opens the canvas's menus too.
        void Grid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // OriginalSource equals the grid only when no child under the pointer took the click.
            if (e.OriginalSource == sender)
                DepictionCanvasVisualModelHack_MouseRightButtonDown(sender, e);
        }

        void Grid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource == sender)
                DepictionCanvasVisualModelHack_PreviewMouseRightButtonUp(sender, e);
        }

        void DepictionCanvasVisualModelHack_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Any previous menu is dropped first, so without a story region no menu is opened.
            ContextMenu = null;

            if (CommonData.Story.RegionExtent == null)
                return;

            if (showMenus)
            {
                ContextMenu = AllDisplayerContextMenuFactory.CreateGlobalContextMenu();
                ContextMenu.IsOpen = true;
                e.Handled = true;
            }

            showMenus = false;
        }

        private HitTestResultBehavior ElementContextMenuCallBack(HitTestResult result)
        {
            FrameworkElement element = null;
            // For a DrawingVisual, the hit is credited to its FrameworkElement parent. Only
            // visible elements that have a DataContext are counted.
            if (result.VisualHit is DrawingVisual)
            {
                DrawingVisual drawingVisual = (DrawingVisual)result.VisualHit;
                if (drawingVisual.Parent is FrameworkElement)
                    element = (FrameworkElement) drawingVisual.Parent;

            }
            else if (result.VisualHit is FrameworkElement)
            {
                element = (FrameworkElement)result.VisualHit;
            }

            if (element != null)
            {
                if (element.DataContext != null && element.IsVisible)
                {
                    if (element.DataContext is BaseElement)
                    {

                        IElementInternal elementEntity = element.DataContext as IElementInternal;
                        // Contains checks keep an element hit through several of its visuals from
                        // being added twice.
                        if (elementEntity != null && !elementsHit.Contains(elementEntity))
                            elementsHit.Add(elementEntity);
                    }

                    if (element.DataContext is AnnotationElement)
                    {
                        AnnotationElement annotationElement = element.DataContext as AnnotationElement;

                        if (annotationElement != null && !annotationsHit.Contains(annotationElement))
                            annotationsHit.Add(annotationElement);
                    }
                }
            }
            return HitTestResultBehavior.Continue;
        }

        public void ShowContextMenus(MouseButtonEventArgs e)
        {
            // The click point is stored as a new LatitudeLongitude in
            // VisualAccess.ClickedPosition, where CreateRequestDetailsBoundingBox reads it later.
            LatitudeLongitude position = VisualAccess.PixelConverter.GeoCanvasToWorld(e.GetPosition(this));
            
            VisualAccess.ClickedPosition = new LatitudeLongitude(position.Latitude, position.Longitude);
            new BuildContextMenuCommand(e, elementsHit, annotationsHit).ExecuteCommand();


            // The lists are emptied after the menu command runs, so the next click starts with
            // fresh hits.
            elementsHit.Clear();
            annotationsHit.Clear();
        }

        public ContextMenu BuildContextMenu(object source, MouseButtonEventArgs e)
        {
            WorldCanvasContextMenuFactory contextMenuFactory = new WorldCanvasContextMenuFactory(e);

            return contextMenuFactory.BuildContextMenu();
        }
        internal static BoundingBox CreateRequestDetailsBoundingBox()
        {
            // The box's two latitudes come from moving the clicked point 500 and -500 along the
            // second offset argument. Its two longitudes come from moving it 500 and -500 along
            // the first, in MetricLarge units. The box therefore spans 1000 units per side, which
            // matches the 1000 by 1000 Size passed with it.
            LatitudeLongitude miniCentre = new LatitudeLongitude(VisualAccess.ClickedPosition.Latitude,
                                                                           VisualAccess.ClickedPosition.Longitude);
            BoundingBox requestBounds = new BoundingBox();
            requestBounds.SetBoundingBoxExtents(
                                      miniCentre.TranslatePosition(0, 500, MeasurementSystemAndScale.MetricLarge).Latitude,
                                      miniCentre.TranslatePosition(0, -500, MeasurementSystemAndScale.MetricLarge).Latitude,
                                      miniCentre.TranslatePosition(500, 0, MeasurementSystemAndScale.MetricLarge).Longitude,
                                      miniCentre.TranslatePosition(-500, 0, MeasurementSystemAndScale.MetricLarge).Longitude,
                                      new Size(1000, 1000));
            return requestBounds;
        }

    }
}
