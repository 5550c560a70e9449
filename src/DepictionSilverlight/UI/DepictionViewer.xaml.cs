/*
 * Shows the loaded scenario on a world canvas that is placed with a Mercator pixel converter and
 * moved with one shared scale-then-translate transform. When the depiction finishes loading, the
 * converter is rebuilt with the viewport's top-left as its origin, the transform is sized so the
 * viewport fills the holder, and elements, annotations and revealers are bound to their
 * displayers. Every pan, zoom, drag and recentre edits the shared Scale and Translate, then queues
 * TileVisibleArea and SetRegionBlackOutExtent on the dispatcher so that tiles are re-requested and
 * the clear hole in the blackout follows the region. TransGroup, Scale and Translate stay null
 * until loading finishes, so the handlers that use them do nothing before then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DepictionSilverlight.Data;
using DepictionSilverlight.Proj.Net;

namespace DepictionSilverlight.UI {
    public partial class DepictionViewer : UserControl {
        /// <summary>
        /// Serves as the DataContext and holds the region bounds in canvas pixels, the window size,
        /// the cursor text and the blackout clip geometry.
        /// </summary>
        public RegionMetaData regionMetaData { get; set; }

        /// <summary>
        /// Set at the end of the constructor; CenterOnPoint reads Scale and Translate through it.
        /// </summary>
        public static DepictionViewer Instance { get; private set; }

        // We're using a pseudo Mercator world that is 300,000x300,000.
        // This article explains how to tile it: http://msdn.microsoft.com/en-us/library/bb259689.aspx
        // and problems with zero latitude:      http://social.msdn.microsoft.com/Forums/is/wpf/thread/94c37695-8fdc-42f3-82bf-5e1f08f89789
        private readonly ViewportExtent worldExtent = new ViewportExtent(new BoundingBox(new LatitudeLongitude(85, -180), new LatitudeLongitude(-85, 180)), 300000, 300000);

        /// <summary>
        /// True only while the world canvas actually holds mouse capture, from button down until
        /// button up.
        /// </summary>
        private bool draggingTileCanvas;
        private Point lastDragPoint;
        /// <summary>
        /// Kept in worldCanvasHolder coordinates and used as the anchor for mouse-wheel zooming.
        /// </summary>
        private Point lastMousePointOnHolder;
        private LatitudeLongitude lastMousePositionInLatitudeLongitude;

        /// <summary>
        /// Screen-space rectangle of the region at the time the blackout was first built; later
        /// updates write straight into the clip geometry instead.
        /// </summary>
        private Rect regionBlackoutRect;

        // Has the blackout been initialized?
        private bool blackoutInitialized;

        /// <summary>
        /// The converter starts with a 0,0 offset and is replaced once the viewport's top-left is
        /// known from the loaded data.
        /// </summary>
        public DepictionViewer() {
            InitializeComponent();

            // create converter using initial world extent and initial left top position in pixels (will change when re-positioned)
            SilverlightAccess.PixelConverter = new MercatorCoordinateConverter(worldExtent, 0, 0);
            SilverlightAccess.VisualAccess = new VisualAccess();

            DepictionLoader.ParseDepiction();
            DepictionLoader.DepictionLoaded += DepictionLoaderDepictionLoaded;
            regionMetaData = new RegionMetaData();

            MouseWheel += DepictionViewer_MouseWheel;
            navigationControl.Zoom += navigationControl_Zoom;
            navigationControl.Pan += navigationControl_Pan;
            worldCanvas.MouseLeftButtonDown += worldCanvas_MouseLeftButtonDown;
            worldCanvas.MouseLeftButtonUp += worldCanvas_MouseLeftButtonUp;
            worldCanvas.MouseMove += worldCanvas_MouseMove;

            fullScreenButton.Click += fullScreenButton_Click;
            // Toggling full screen refreshes the window box and recentres on the region, which
            // discards any earlier pan.
            Application.Current.Host.Content.FullScreenChanged += Content_FullScreenChanged;

            DataContext = regionMetaData;
            Instance = this;
        }

        /// <summary>
        /// Also subscribed to Resized once loading is done, so any resize of the host recentres on
        /// the region's centre.
        /// </summary>
        private void Content_FullScreenChanged(object sender, EventArgs e) {
            RecalculateRegionBox();
            if (TransGroup == null) return;
            CenterOnPoint(regionMetaData.RegionExtent.Center);
        }

        private static void fullScreenButton_Click(object sender, RoutedEventArgs e) {
            Application.Current.Host.Content.IsFullScreen = !Application.Current.Host.Content.IsFullScreen;
        }

        public TransformGroup TransGroup { get; set; }
        public ScaleTransform Scale { get; set; }
        public TranslateTransform Translate { get; set; }

        private void DepictionLoaderDepictionLoaded()  {
            // Rebuild the viewport to a location based on the data we've retrieved from the server.
            Point topLeft = SilverlightAccess.PixelConverter.WorldToGeoCanvas(DepictionData.Instance.ViewportTopLeft);
            // Rebuilding the converter with the viewport's top-left as its origin puts that corner
            // at canvas 0,0, which is why topLeft is reset to 0,0 below.
            BuildViewportAtTopLeft(topLeft);
            // Must run after the converter is replaced, because it converts the region corners
            // through the new converter.
            RecalculateRegionExtentInScreenPixels();
            RecalculateRegionBox();
            // Reposition viewport to upper left.
            topLeft = new Point(0, 0);

            // Determine magnification factor.
            Point bottomRight = SilverlightAccess.PixelConverter.WorldToGeoCanvas(DepictionData.Instance.ViewportBottomRight);
            double deltaX = bottomRight.X - topLeft.X;
            // For example, a holder 800 pixels wide and a viewport 400 canvas units wide give
            // zoomX = 2, and the next line sets one screen pixel to 0.5 canvas units.
            double zoomX = worldCanvasHolder.ActualWidth/deltaX;

            // Records how many canvas units one screen pixel covers; ZoomToPoint keeps this value
            // in step with the scale.
            SilverlightAccess.VisualAccess.OnePixelWidthOnWorldCanvas = 1/zoomX;

            TransGroup = new TransformGroup();

            Translate = new TranslateTransform {X = 0, Y = 0};
            Scale = new ScaleTransform {ScaleX = zoomX, ScaleY = zoomX};

            // Set upper left corner as zoom reference.
            RenderTransformOrigin = new Point(0, 0);

            Scale.CenterX = 0;
            Scale.CenterY = 0;

            // Scale and translation will be accumulated (i.e., Child[0] -- at least for now).
            TransGroup.Children.Add(Scale);
            // Scale comes before Translate in the group, so the translation is in screen pixels;
            // pan and drag therefore add screen distances to Translate directly.
            TransGroup.Children.Add(Translate);
            worldCanvas.RenderTransform = TransGroup;

            // Make Elements DisplayersVisible
            elementDisplayerIcon.ItemsSource = (from t in DepictionData.Instance.Elements where t.InMainCanvas select t);
            elementDisplayerImage.ItemsSource = (from t in DepictionData.Instance.Elements where t.InMainCanvas select t);
            elementDisplayerZOI.ItemsSource = (from t in DepictionData.Instance.Elements where t.InMainCanvas select t);

            //// Make Annotations Displayer Visible
            annotationDisplayer.ItemsSource = DepictionData.Instance.Annotations;

            //// Add the revealers to the canvas, but do not make them visible yet.
            foreach (RevealerMetadata revMetadata in DepictionData.Instance.Revealers) {
                var revView = new RevealerDisplayer {DataContext = revMetadata};
                // The query is deferred, so a revealer's Elements reflects the element list each
                // time it is enumerated; elements whose RevealerIds is null are never included.
                revMetadata.Elements = from t in DepictionData.Instance.Elements where 
                                       t.RevealerIds != null && t.RevealerIds.Contains(revMetadata.RevealerId)
                                   select t;
                
                worldCanvas.Children.Add(revView);
            }

            legend.BuildLegend();

            //show all world tiles visible within transformation box
            TransGroup.Dispatcher.BeginInvoke(TileVisibleArea);
            // Both calls run later on the UI thread, after this handler has returned, in the order
            // they were queued.
            TransGroup.Dispatcher.BeginInvoke(SetRegionBlackOutExtent);


            // A host resize reuses the full-screen handler, so the window box is recalculated and
            // the region is recentred.
            Application.Current.Host.Content.Resized += Content_FullScreenChanged;
        }

        private void BuildViewportAtTopLeft(Point topLeft) {
            // Replacing the converter moves the canvas origin, so every cached canvas position on
            // annotations, elements and revealers is recomputed below.
            SilverlightAccess.PixelConverter = new MercatorCoordinateConverter(worldExtent, topLeft.X, topLeft.Y);
            // Do a recalc of all the arrangement if the viewports are different
            foreach (var annotation in DepictionData.Instance.Annotations) {
                annotation.GeoConversionsViewportChanged();
            }
            foreach (var element in DepictionData.Instance.Elements) {
                element.GeoConversionsViewportChanged();
            }
            foreach (var rmd in DepictionData.Instance.Revealers) {
                rmd.GeoConversionsViewportChanged();
            }
        }

        /// <summary>
        /// Zoom into or out of the map in response to a MouseWheel event
        /// </summary>
        private void DepictionViewer_MouseWheel(object sender, MouseWheelEventArgs e) {
            // Only the sign of Delta is used, so one notch zooms by a fixed factor whatever the
            // wheel speed.
            var wheelScroll = e.Delta;
            wheelScroll = Math.Sign(wheelScroll);
            double zoomDelta;
            // A factor above 1 zooms in; any other sign, including a Delta of 0, goes to the else
            // branch and zooms out.
            if (wheelScroll == 1) zoomDelta = 11.0 / 9.0; else {
                zoomDelta = 9.0 / 11.0;
            }

            //zoom towards the mouse pointer based on the delta
            Zoom(zoomDelta, false);

            // Marks the event handled so it does not bubble further up the element tree.
            e.Handled = true;
        }

        private void navigationControl_Pan(object sender, NavigationControlPanEventArgs e) {
            Pan(e.Direction);
        }

        private void navigationControl_Zoom(object sender, NavigationControlZoomEventArgs e) {
            Zoom(e.ZoomDelta, true);
        }

        private void Pan(NavigationControlPanDirection direction) {
            if (TransGroup == null) return;
            // Each step pans by 10% of the holder size; for example, a holder 1000 pixels wide
            // pans 100 pixels horizontally.
            double panX = worldCanvasHolder.ActualWidth*.1;
            double panY = worldCanvasHolder.ActualHeight*.1;

            switch (direction) {
                case NavigationControlPanDirection.Left:
                    // Increasing Translate.X moves the map content right, which brings the area to
                    // the west into view.
                    Translate.X += panX;
                    break;
                case NavigationControlPanDirection.Up:
                    Translate.Y += panY;
                    break;
                case NavigationControlPanDirection.Right:
                    Translate.X -= panX;
                    break;
                case NavigationControlPanDirection.Down:
                    Translate.Y -= panY;
                    break;
            }
            
            TransGroup.Dispatcher.BeginInvoke(TileVisibleArea);
            TransGroup.Dispatcher.BeginInvoke(SetRegionBlackOutExtent);
        }

        /// <summary>
        /// The zoom map by a factor, optionally zooming about the mouse pointer
        /// </summary>
        /// <param name="zoomFactor">The amount to scale by.</param>
        /// <param name="zoomAboutCenter">If true, zoom towards the center of the map.  Otherwise, zoom towards the mouse pointer.</param>
        public void Zoom(double zoomFactor, bool zoomAboutCenter) {
            if (TransGroup == null) return;
            // The holder's centre, in the same screen coordinates as lastMousePointOnHolder.
            var transformOrigin = new Point(worldCanvasHolder.ActualWidth/2, worldCanvasHolder.ActualHeight/2);
            if (zoomAboutCenter)
                ZoomToPoint(zoomFactor, transformOrigin);
            else ZoomToPoint(zoomFactor, lastMousePointOnHolder);
            // Only the tiles are queued here, because ZoomToPoint already queues the blackout
            // update.
            TransGroup.Dispatcher.BeginInvoke(TileVisibleArea);
        }

        /// <summary>
        /// Get the current Bounding Box based on the zoom and translation
        /// </summary>
        private BoundingBox CurrentExtent {
            get {
                // Maps the corners of the whole host content, not the holder, back through the
                // inverse transform into canvas units, then converts them to latitude and
                // longitude.
                var topLeft = TransGroup.Inverse.Transform(new Point(0, 0));
                var bottomRight = TransGroup.Inverse.Transform(new Point(Application.Current.Host.Content.ActualWidth,
                                                                         Application.Current.Host.Content.ActualHeight));
                var topLeftLatLong = SilverlightAccess.PixelConverter.GeoCanvasToWorld(topLeft);
                var bottomRightLatLong = SilverlightAccess.PixelConverter.GeoCanvasToWorld(bottomRight);
                return new BoundingBox(topLeftLatLong, bottomRightLatLong);
            }
        }

        /// <summary>
        /// Zoom about a point by setting the magnifcation factor
        /// </summary>
        /// <param name="zoom">The factor by which to multiply the current scale.</param>
        /// <param name="pt">The mouse point to zoom about.</param>
        private void ZoomToPoint(double zoom, Point pt) {
            // Keeps pt fixed on screen. With scale 2, canvas x 100 and zoom 1.5, offsetX is -50
            // and x is -100, so screen x goes from 200+Tx to 300+Tx-100 and stays the same.
            var canvasPoint = TransGroup.Inverse.Transform(pt);
            var offsetX = (1.0 - zoom)*canvasPoint.X;
            var offsetY = (1.0 - zoom)*canvasPoint.Y;
            var x = (offsetX*TransGroup.Value.M11) + (offsetY*TransGroup.Value.M12);
            var y = (offsetY*TransGroup.Value.M22) + (offsetY*TransGroup.Value.M21);

            //while zooming out, stop at the minimum scale
            if (Scale.ScaleX < .001 && zoom < 1) return;
            //while zooming in, stop at the maximum scale
            if (Scale.ScaleX > 1300 && zoom > 1) return;

            Translate.X += x;
            Translate.Y += y;
            Scale.ScaleX *= zoom;
            Scale.ScaleY *= zoom;
            SilverlightAccess.VisualAccess.OnePixelWidthOnWorldCanvas = 1/Scale.ScaleX;
            TransGroup.Dispatcher.BeginInvoke(SetRegionBlackOutExtent);
        }

        private void worldCanvas_MouseMove(object sender, MouseEventArgs e) {
            var canvasPoint = e.GetPosition(worldCanvas);
            // GetPosition on worldCanvas undoes its render transform, so this point is already in
            // canvas units for the converter.
            lastMousePositionInLatitudeLongitude = SilverlightAccess.PixelConverter.GeoCanvasToWorld(canvasPoint);
            lastMousePointOnHolder = e.GetPosition(worldCanvasHolder);
            // lastMousePointOnHolder has already been updated, so wheel zooming still follows
            // the cursor even when no coordinate can be shown.
            if (lastMousePositionInLatitudeLongitude == null) return;
            regionMetaData.LatLong = lastMousePositionInLatitudeLongitude.ToString();

            //as long as the canvas is being dragged while the mosue is down, move the map around
            if (!draggingTileCanvas) return;
            var mousePosition = e.GetPosition(worldCanvasHolder);

            // The deltas are in holder (screen) pixels and can be added to Translate directly,
            // because Translate applies after Scale.
            var deltaX = mousePosition.X - lastDragPoint.X;
            var deltaY = mousePosition.Y - lastDragPoint.Y;
            lastDragPoint = mousePosition;
            Translate.X += deltaX;
            Translate.Y += deltaY;
            TransGroup.Dispatcher.BeginInvoke(TileVisibleArea);
            TransGroup.Dispatcher.BeginInvoke(SetRegionBlackOutExtent);
        }

        /// <summary>
        /// When dragging the mouse, the starting point is captured here, which is used later in the MouseMove event.
        /// </summary>
        private void worldCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (TransGroup == null) return;
            lastDragPoint = e.GetPosition(worldCanvasHolder);
            // Dragging starts only if capture succeeds, so MouseMove and MouseLeftButtonUp ignore
            // clicks that failed to capture the mouse.
            draggingTileCanvas = worldCanvas.CaptureMouse();
        }

        /// <summary>
        /// When releasing the mouse, dragging ends and the visible tiles are refreshed.
        /// </summary>
        private void worldCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (!draggingTileCanvas) return;
            // Only the tiles are refreshed on release, because each MouseMove during the drag
            // already queued a blackout update.
            TransGroup.Dispatcher.BeginInvoke(TileVisibleArea);
            worldCanvas.ReleaseMouseCapture();
            draggingTileCanvas = false;
        }

        public IEnumerable<UIElement> FindElementsAtMousePosition(MouseEventArgs mouseEventArgs) {
            // Hit-tests at the cursor in host coordinates within the holder and returns every
            // element stacked under that point.
            IEnumerable<UIElement> elementsAtPoints =
                VisualTreeHelper.FindElementsInHostCoordinates(mouseEventArgs.GetPosition(worldCanvasHolder),
                                                               worldCanvasHolder);
            return elementsAtPoints;
        }


        /// <summary>
        /// Center the map on a particular coordinate
        /// </summary>
        /// <param name="centerCoord">The coordinate on which to center the map.</param>
        public void CenterOnPoint(LatitudeLongitude centerCoord) {
            // Converts to canvas units and applies only the scale. The steps below leave Translate
            // equal to the host centre minus that scaled point; for example, a 1000x600 host and a
            // scaled point of (700,400) give Translate (-200,-100).
            var midPoint = SilverlightAccess.PixelConverter.WorldToGeoCanvas(centerCoord);
            var realMidPoint = Instance.Scale.Transform(midPoint);
            var halfWidth = Application.Current.Host.Content.ActualWidth/2;
            var halfHeight = Application.Current.Host.Content.ActualHeight/2;
            var offsetCenter = new Point(halfWidth, halfHeight);

            var translateX = offsetCenter.X - Instance.Translate.X;
            var translateY = offsetCenter.Y - Instance.Translate.Y;

            translateX -= realMidPoint.X;
            translateY -= realMidPoint.Y;
            Instance.Translate.X += translateX;
            Instance.Translate.Y += translateY;
            TransGroup.Dispatcher.BeginInvoke(TileVisibleArea);
            TransGroup.Dispatcher.BeginInvoke(SetRegionBlackOutExtent);
        }

        /// <summary>
        /// Recalculate the window dimensions and the position of the info bar.
        /// </summary>
        private void RecalculateRegionBox() {
            regionMetaData.WindowHeight = Application.Current.Host.Content.ActualHeight;
            // The info bar is placed so that its bottom edge meets the bottom of the window.
            regionMetaData.InfoBarTop = regionMetaData.WindowHeight - infoBar.ActualHeight;
            regionMetaData.WindowWidth = Application.Current.Host.Content.ActualWidth;
        }

        /// <summary>
        /// Converts the region corners to canvas pixels; Abs keeps Width and Height positive
        /// because canvas Y grows downward while latitude falls.
        /// </summary>
        private void RecalculateRegionExtentInScreenPixels() {
            regionMetaData.RegionExtent = new BoundingBox(DepictionData.Instance.RegionTopLeft, DepictionData.Instance.RegionBottomRight);
            var topLeft = SilverlightAccess.PixelConverter.WorldToGeoCanvas(DepictionData.Instance.RegionTopLeft);
            var bottomRight = SilverlightAccess.PixelConverter.WorldToGeoCanvas(DepictionData.Instance.RegionBottomRight);
            regionMetaData.Top = topLeft.Y;
            regionMetaData.Left = topLeft.X;
            regionMetaData.Right = bottomRight.X;
            regionMetaData.Bottom = bottomRight.Y;
            regionMetaData.Width = Math.Abs(bottomRight.X - topLeft.X);
            regionMetaData.Height = Math.Abs(topLeft.Y - bottomRight.Y);
        }

        ///<summary>
        ///Reregister the black out region of the map.
        ///</summary>
        private void SetRegionBlackOutExtent() {
            // The borders of the pre-defined, i.e., in Depiction XML, region.
            var topLeft = new Point(regionMetaData.Left, regionMetaData.Top);
            var bottomRight = new Point(regionMetaData.Right, regionMetaData.Bottom);

            // The dimensions of the canvas holding the visible tiles.
            var topLeftTransformed = worldCanvas.RenderTransform.Transform(topLeft);
            var bottomRightTransformed = worldCanvas.RenderTransform.Transform(bottomRight);
            // Both corners pass through the same scale and translation, so width and height are in
            // screen pixels.
            double width = bottomRightTransformed.X - topLeftTransformed.X;
            double height = bottomRightTransformed.Y - topLeftTransformed.Y;

            // Is this the first blackout update, i.e. has the blackout been initialized?
            if (!blackoutInitialized) {
                var blackOutRectGeometry = new GeometryGroup();

                // The big rectangle.
                blackOutRectGeometry.Children.Add(new RectangleGeometry {Rect = new Rect {Width = 2000, Height = 2000}});
                // Stored only on the first pass; later passes replace the Rect on the second child
                // of the clip.
                regionBlackoutRect = new Rect(topLeftTransformed.X, topLeftTransformed.Y, width, height);

                // The clear rectangle.
                var blackOutRect = new RectangleGeometry {Rect = regionBlackoutRect};
                // A GeometryGroup fills with EvenOdd by default, so where this rectangle overlaps
                // the large one it becomes a hole in the blackout.
                blackOutRectGeometry.Children.Add(blackOutRect);

                // Set the blackout to the new blackout.
                regionMetaData.RegionBlackoutClip = blackOutRectGeometry;

                // Set this so we don't recreate the blackout in the future.
                blackoutInitialized = true;
            }
            // Just update the clear rectangle's dimension.
            else {
                ((RectangleGeometry) regionMetaData.RegionBlackoutClip.Children[1]).Rect = new Rect(topLeftTransformed.X,
                                                                                                    topLeftTransformed.Y,
                                                                                                    width, height);
            }
        }

        /// <summary>
        /// Replace the Visible World Map Tiles with These
        /// </summary>
        private void TileVisibleArea() {
            lock (worldCanvas) {
                // Tiles from earlier requests are removed before the new set is requested.
                tileCanvas.Children.Clear();

                // A new tiler is created for each call, and its handler is attached before
                // GetTiles so that every tile it reports is caught.
                ITiler tiler = new OpenStreetMapTiler();
                tiler.TileReceived += tiler_TileReceived;

                // The second argument is the host width divided by 256 and rounded, for example
                // 1280 gives 5.
                tiler.GetTiles(CurrentExtent, Convert.ToInt32(Application.Current.Host.Content.ActualWidth/256), 17);
            }
        }

        /// <summary>
        /// Add a received tile to the user interface
        /// </summary>
        private void tiler_TileReceived(TileData tileInfo) {
            // Tile corners are converted to canvas units, so each image is sized and placed in
            // canvas space and then scaled and moved with the rest of the map by the shared
            // transform.
            var topLeft = SilverlightAccess.PixelConverter.WorldToGeoCanvas(tileInfo.TopLeft);
            var bottomRight = SilverlightAccess.PixelConverter.WorldToGeoCanvas(tileInfo.BottomRight);
            // Stretch.Fill makes the image fill the box derived from the tile's geographic corners
            // exactly.
            var tile = new Image {
                Width = Math.Abs(bottomRight.X - topLeft.X),
                Height = Math.Abs(topLeft.Y - bottomRight.Y),
                Source = tileInfo.TileSource,
                Stretch = Stretch.Fill
            };
            tileCanvas.Children.Add(tile);
            Canvas.SetLeft(tile, topLeft.X);
            Canvas.SetTop(tile, topLeft.Y);
        }
    }
}
