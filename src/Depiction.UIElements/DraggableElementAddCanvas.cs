/*
 * The world canvas: the map's layers in world pixels, panned by dragging and by the navigation
 * commands and zoomed about the view's centre or the mouse. It places new elements where the user
 * clicks (add mode), shows the depiction's region and the background tiles of its tile provider,
 * hosts the revealers, and tells its listeners when its scale or the part of the world in view
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.UI.Core;
using Depiction.UI.Core.Entity;
using Depiction.UI.Core.Interface;
using Depiction.UIElements.ViewDialogs;

namespace Depiction.UIElements
{
    public class DraggableElementAddCanvas : WorldCanvesBasicViewModel, IScaleTransCanvas, IViewportWatcher, IWorldCanvas
    {
        public static readonly DependencyProperty UserScaleProperty =
            DependencyProperty.Register("UserScale", typeof(double), typeof(DraggableElementAddCanvas), new PropertyMetadata(1.0));

        private Rectangle regionVisual;
        private BoundingBox region;
        private IElement elementToAdd;
        private bool addMultiple;
        private Point? dragStart;
        private readonly Canvas tiles = new Canvas { IsHitTestVisible = false };
        private readonly Dictionary<string, ContentPresenter> tilesShown = new Dictionary<string, ContentPresenter>();
        private ITileProvider tileProvider;
        private string tilesZoom;
        private IElementDisplayer backdropPlaced;

        /// <summary>
        /// The hints shown while a zone of influence is being edited.
        /// </summary>
        protected ZoiEditHints zoiEditHintsDialog;

        public event Action<IScaleTransCanvas> ScaleChanged;
        public event Action<IViewportWatcher> ViewportChangedAction;
        public event Action<MouseButtonEventArgs, IElement> ElementAdded;

        private static DraggableElementAddCanvas current;

        /// <summary>
        /// The zone editor asks the main window for its hints; the map that is current shows them.
        /// </summary>
        static DraggableElementAddCanvas()
        {
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(UIElementZOIAdorner.ToggleEditHelpCommand, ToggleEditHints));
        }

        private static void ToggleEditHints(object sender, ExecutedRoutedEventArgs e)
        {
            var adorner = e.Parameter as UIElementZOIAdorner;
            if (current == null || adorner == null) return;
            current.ShowZoiEditHints(!adorner.adornerRemoved);
        }

        private void ShowZoiEditHints(bool show)
        {
            var viewport = Parent as Panel;
            if (viewport == null) return;
            if (zoiEditHintsDialog == null)
            {
                zoiEditHintsDialog = new ZoiEditHints { HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Top };
                viewport.Children.Add(zoiEditHintsDialog);
            }
            zoiEditHintsDialog.IsShown = show;
        }

        public DraggableElementAddCanvas()
        {
            current = this;
            Dragger = new Thumb { Width = 0, Height = 0, Focusable = true };
            Children.Add(tiles);
            Children.Add(Dragger);
            Loaded += (s, e) => AttachToViewport();
        }

        public Thumb Dragger { get; private set; }

        public MouseTracker MouseTracker
        {
            get { return UICoreHelpers.MouseTracker; }
        }

        /// <summary>
        /// The story's backdrop layer; its layers replace those of the one placed before.
        /// </summary>
        public IElementDisplayer Backdrop
        {
            get { return UIAccess.PrimaryDisplayer; }
            set
            {
                if (backdropPlaced != null && backdropPlaced != value) backdropPlaced.RemoveDepictionCanvasFromParent();
                UIAccess.PrimaryDisplayer = backdropPlaced = value;
                if (value != null) value.PlaceDepictionCanvasOnParent(this);
            }
        }

        public double UserScale
        {
            get { return (double)GetValue(UserScaleProperty); }
        }

        public double InverseScale
        {
            get { return 1 / Scale.ScaleX; }
        }

        public double OnePixelWidthInWorldCanvas
        {
            get { return InverseScale; }
        }

        private FrameworkElement Viewport
        {
            get { return Parent as FrameworkElement; }
        }

        /// <summary>
        /// The part of the canvas, in its own pixels, that the viewport shows.
        /// </summary>
        public Rect VisibleViewportPixelSize
        {
            get
            {
                var viewport = Viewport;
                var size = viewport == null ? new Size(0, 0) : new Size(viewport.ActualWidth, viewport.ActualHeight);
                return TransGroup.Inverse.TransformBounds(new Rect(size));
            }
        }

        /// <summary>
        /// The part of the world in view; asked from another thread (a save), it is read on the
        /// canvas's own thread, which owns the transforms.
        /// </summary>
        public BoundingBox VisibleViewportLatLongSize
        {
            get
            {
                if (!CheckAccess()) return Dispatcher.Invoke(() => VisibleViewportLatLongSize);
                var pixels = VisibleViewportPixelSize;
                var converter = DepictionAccess.PixelConverter;
                return new BoundingBox(converter.GeoCanvasToWorld(pixels.TopLeft), converter.GeoCanvasToWorld(pixels.BottomRight));
            }
        }

        public virtual void Zoom(double zoomFactor)
        {
            ZoomAboutCenter(zoomFactor);
        }

        public void ZoomAboutCenter(double zoomFactor)
        {
            var viewport = Viewport;
            if (viewport == null) return;
            ZoomAbout(zoomFactor, new Point(viewport.ActualWidth / 2, viewport.ActualHeight / 2));
        }

        public void ZoomAboutMouse(double zoomFactor)
        {
            var viewport = Viewport;
            if (viewport == null) return;
            ZoomAbout(zoomFactor, Mouse.GetPosition(viewport));
        }

        /// <summary>
        /// Scales by the factor, keeping the world point under the given viewport point in place.
        /// </summary>
        private void ZoomAbout(double zoomFactor, Point viewportPoint)
        {
            var worldPoint = TransGroup.Inverse.Transform(viewportPoint);
            var newScale = Scale.ScaleX * zoomFactor;
            SetTranslationAndScaleValues(viewportPoint.X - worldPoint.X * newScale, viewportPoint.Y - worldPoint.Y * newScale, newScale, newScale);
        }

        public void IncrementWorldTranslationTransform(double dx, double dy)
        {
            SetTranslationAndScaleValues(Translate.X + dx, Translate.Y + dy, Scale.ScaleX, Scale.ScaleY);
        }

        public void SetTranslationAndScaleValues(double transX, double transY, double scaleX, double scaleY)
        {
            var scaleChanged = !Scale.ScaleX.Equals(scaleX) || !Scale.ScaleY.Equals(scaleY);
            Translate.X = transX;
            Translate.Y = transY;
            Scale.ScaleX = scaleX;
            Scale.ScaleY = scaleY;
            if (scaleChanged) SetScaleValuesFromScale();
            RequestTiles();
            if (ViewportChangedAction != null) ViewportChangedAction(this);
        }

        /// <summary>
        /// Tells the scale's listeners the scale the transform now has, as after a story is loaded.
        /// </summary>
        public void SetScaleValuesFromScale()
        {
            SetValue(UserScaleProperty, Scale.ScaleX);
            if (ScaleChanged != null) ScaleChanged(this);
        }

        /// <summary>
        /// The offset of the pixel converter's origin; the region outline is placed again by it.
        /// </summary>
        public virtual void SetMapOffset(double xOffset, double yOffset)
        {
            if (region != null) AddBoundingBoxVisual(region);
        }

        public virtual void ClearWorldCanvasData()
        {
            if (regionVisual != null) Children.Remove(regionVisual);
            regionVisual = null;
            region = null;
            EndAddMode();
            SetTileProvider(null);
        }

        /// <summary>
        /// The source of the map's background tiles (none with null); the tiles for the view are
        /// asked for now and whenever the view moves.
        /// </summary>
        public void SetTileProvider(ITileProvider provider)
        {
            if (tileProvider != null)
            {
                tileProvider.TileReceived -= TileProvider_TileReceived;
                tileProvider.CancelRequest();
            }
            tiles.Children.Clear();
            tilesShown.Clear();
            tileProvider = provider;
            if (tileProvider == null) return;
            tileProvider.TileReceived += TileProvider_TileReceived;
            RequestTiles();
        }

        private void RequestTiles()
        {
            var viewport = Viewport;
            if (tileProvider == null || viewport == null || viewport.ActualWidth <= 0 || DepictionAccess.PixelConverter == null) return;
            tileProvider.CancelRequest();
            tileProvider.RetrieveTilesAsync(VisibleViewportLatLongSize, (int)(viewport.ActualWidth / 256) + 1);
        }

        /// <summary>
        /// Shows a tile where its corners fall on the map, drawn by the "TileTemplate" resource;
        /// the first tile of another zoom level replaces those shown.
        /// </summary>
        private void TileProvider_TileReceived(TileData tile, ITileService service)
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action<TileData, ITileService>(TileProvider_TileReceived), tile, service);
                return;
            }
            if (tile == null || tilesShown.ContainsKey(tile.TileKey)) return;
            if (tile.Zoom != tilesZoom)
            {
                tiles.Children.Clear();
                tilesShown.Clear();
                tilesZoom = tile.Zoom;
            }
            var converter = DepictionAccess.PixelConverter;
            var bounds = new Rect(converter.WorldToGeoCanvas(tile.TopLeft), converter.WorldToGeoCanvas(tile.BottomRight));
            var shown = new ContentPresenter { Content = tile, ContentTemplate = TryFindResource("TileTemplate") as DataTemplate, Width = bounds.Width, Height = bounds.Height };
            SetLeft(shown, bounds.Left);
            SetTop(shown, bounds.Top);
            tilesShown.Add(tile.TileKey, shown);
            tiles.Children.Add(shown);
        }

        /// <summary>
        /// Outlines the depiction's region on the map.
        /// </summary>
        public void AddBoundingBoxVisual(BoundingBox box)
        {
            if (regionVisual != null) Children.Remove(regionVisual);
            region = box;
            var converter = DepictionAccess.PixelConverter;
            var bounds = new Rect(converter.WorldToGeoCanvas(box.TopLeft), converter.WorldToGeoCanvas(box.BottomRight));
            regionVisual = new Rectangle { Width = bounds.Width, Height = bounds.Height, Stroke = Brushes.DarkRed, IsHitTestVisible = false };
            regionVisual.SetBinding(Shape.StrokeThicknessProperty, new System.Windows.Data.Binding("InverseScale") { Source = this });
            SetLeft(regionVisual, bounds.Left);
            SetTop(regionVisual, bounds.Top);
            Children.Add(regionVisual);
        }

        /// <summary>
        /// Shows a revealer on the map; its callers add it to the revealer collection.
        /// </summary>
        public void AddAndDisplayARevealer(IRevealer revealer)
        {
            revealer.PlaceDepictionCanvasOnParent(this);
        }

        /// <summary>
        /// The next click on the map places the element (each click, with addMultiple, until a
        /// right click); ElementAdded says where.
        /// </summary>
        public void StartAddMode(IElement element, bool multiple)
        {
            elementToAdd = element;
            addMultiple = multiple;
            if (Viewport != null) Viewport.Cursor = Cursors.Cross;
        }

        private void EndAddMode()
        {
            elementToAdd = null;
            if (Viewport != null) Viewport.Cursor = null;
        }

        private void AttachToViewport()
        {
            var viewport = Viewport;
            if (viewport == null) return;
            viewport.MouseLeftButtonDown += Viewport_MouseLeftButtonDown;
            viewport.MouseMove += Viewport_MouseMove;
            viewport.MouseLeftButtonUp += Viewport_MouseLeftButtonUp;
            viewport.MouseRightButtonDown += (s, e) => EndAddMode();
            viewport.MouseWheel += (s, e) => Zoom(e.Delta > 0 ? 1.222 : 0.818);
        }

        private void Viewport_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (elementToAdd != null)
            {
                var element = elementToAdd;
                if (!addMultiple) EndAddMode();
                if (ElementAdded != null) ElementAdded(e, element);
                e.Handled = true;
                return;
            }
            Dragger.Focus();
            dragStart = e.GetPosition(Viewport);
            Viewport.CaptureMouse();
        }

        private void Viewport_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragStart == null) return;
            var now = e.GetPosition(Viewport);
            IncrementWorldTranslationTransform(now.X - dragStart.Value.X, now.Y - dragStart.Value.Y);
            dragStart = now;
        }

        private void Viewport_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (dragStart == null) return;
            dragStart = null;
            Viewport.ReleaseMouseCapture();
        }
    }
}
