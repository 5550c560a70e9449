/*
 * Holds one map item's geographic data and turns it into canvas positions for bound visuals.
 * GeoConversionsViewportChanged must be called after each pan or zoom: it converts an image's
 * corner coordinates to a canvas box, or a location to a fresh icon position, then rebuilds the
 * zone outlines as path geometries. The constructor subscribes to the shared view object, so every
 * zoom change rescales an existing icon through a reusable three-step transform group. Each
 * recomputed value is announced through PropertyChanged, and DoAnimate passes the element to
 * whoever listens on Animate.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using DepictionSilverlight.Data;

namespace DepictionSilverlight.Data
{
    public class DepictionElement : INotifyPropertyChanged
    {    
        public DepictionElement()
        {
            Opacity = 1;
            // Opacity is set to fully opaque here; its setter is private and nothing else assigns
            // it.
            SilverlightAccess.VisualAccess.PropertyChanged += new PropertyChangedEventHandler(VisualAccess_PropertyChanged);            
        }

        /// <summary>
        /// keep the icon scaled to the current zoom
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void VisualAccess_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only the one-pixel-width change matters here, and only once an icon exists, which
            // requires a Location and no ImageMetadata.
            if (e.PropertyName.Equals("OnePixelWidthOnWorldCanvas") && IconData != null)
            {
                // The transform objects are changed in place and raise no notifications of their
                // own, so bindings are nudged through IconData.
                NotifyPropertyChanged("IconData");
                UpdateRenderTransform(((VisualAccess)sender).OnePixelWidthOnWorldCanvas);
            }
        }

        /// <summary>
        /// Sets up matricies for efficent scaling and moving of icon based on current view
        /// </summary>
        /// <param name="inverseScale">How big to make vector</param>
        private void UpdateRenderTransform(double inverseScale)
        {
            if (IconData == null) return;

            // The group and its three children are built once and reused, so a visual bound to
            // InverseTransform keeps the same objects and sees every later value change.
            if (InverseTransform == null)
            {
                InverseTransform = new TransformGroup();
                LocationTransform = new TranslateTransform();
                ScaleTransform = new ScaleTransform();
                CenteringTransform = new TranslateTransform();

                InverseTransform.Children.Add(LocationTransform);
                InverseTransform.Children.Add(ScaleTransform);
                InverseTransform.Children.Add(CenteringTransform);
                NotifyPropertyChanged("InverseTransform");
            }

            // Children apply in order: move to the icon's pixel location, scale about that same
            // point, then shift by half the icon size. For an icon at (200,100), scale 0.5 and
            // IconSize 32, the origin goes to (200,100), stays there under the scale, and ends at
            // (184,84).
            LocationTransform.X = IconData.PixelLocation.X;
            LocationTransform.Y = IconData.PixelLocation.Y;

            ScaleTransform.ScaleX = inverseScale;
            ScaleTransform.ScaleY = inverseScale;
            ScaleTransform.CenterX = IconData.PixelLocation.X;
            ScaleTransform.CenterY = IconData.PixelLocation.Y;
            // IconSize is a double, so halving keeps fractions, e.g. 33 gives -16.5.
            CenteringTransform.X = IconSize / -2;
            CenteringTransform.Y = IconSize / -2;
        }

        private SolidColorBrush highLightColor;
        public SolidColorBrush HighLightColor
        {
            get { return highLightColor; }
            set { highLightColor = value; NotifyPropertyChanged("HighLightColor"); }
        }       

        int zIndex;
        public int ZIndex
        {
            get 
            {
                return zIndex;           
            }
            set
            {
                zIndex = value;
                NotifyPropertyChanged("ZIndex");
            }
        }

        #region location      
        /// <summary>
        /// Null until UpdateRenderTransform first runs while an icon exists.
        /// </summary>
        TransformGroup inverseTransform;
        public TransformGroup InverseTransform
        {
            get
            {
                return inverseTransform;
            }
            set
            {
                inverseTransform = value;
            }
        }

        string hoverText;
        public string HoverText
        {
            get
            {
                return hoverText;
            }
            set
            {
                hoverText = value;
            }
        }

        ImageSource iconSource;
        public ImageSource IconSource
        {
            get
            {
                return iconSource;
            }
            set
            {
                iconSource = value;
            }
        }
         
        /// <summary>
        /// Source outlines in latitude and longitude; CanvasPointZOI holds the canvas geometry
        /// derived from them.
        /// </summary>
        ZoneOfInfluence zoneOfInfluence;
        public ZoneOfInfluence ZoneOfInfluence
        {
            get
            {
                return zoneOfInfluence;
            }
            set
            {
                zoneOfInfluence = value;
            }
        }

        /// <summary>
        /// Replaced as a whole on each viewport change that reaches the end of
        /// GeoConversionsViewportChanged; null before that.
        /// </summary>
        CanvasPointZOI[] canvasPointZOI;
        public CanvasPointZOI[] CanvasPointZOI
        {
            get
            {
                return canvasPointZOI;
            }
            set
            {
                canvasPointZOI = value;
            }
        }

        LatitudeLongitude location;
        public LatitudeLongitude Location
        {
            get
            {
                return location;
            }
            set
            {
                location = value;
            }
        }

        string fillColor;
        public string FillColor
        {
            get
            {
                return fillColor;
            }
            set
            {
                fillColor = value;
            }
        }

        string strokeColor;
        public string StrokeColor
        {
            get
            {
                return strokeColor;
            }
            set
            {
                strokeColor = value;
            }
        }

        ImageMetadata imageMetadata;
        public ImageMetadata ImageMetadata
        {
            get
            {
                return imageMetadata;
            }
            set
            {
                imageMetadata = value;
            }
        }

        /// <summary>
        /// Exactly one of the icon and the image is visible: an image is shown whenever
        /// ImageMetadata is set.
        /// </summary>
        public Visibility IconVisibility
        {
            get
            {
                return this.ImageMetadata != null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public Visibility ImageVisibility
        {
            get
            {
                return this.ImageMetadata == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }      

        /// <summary>
        /// Replaced with a new object on every viewport change rather than updated in place.
        /// </summary>
        IconData iconData;
        public IconData IconData
        {
            get
            {
                return iconData;
            }
            set
            {
                iconData = value;
            }
        }

        /// <summary>
        /// Used as both the icon's width and height and halved for the final offset of the
        /// transform.
        /// </summary>
        double iconSize;
        public double IconSize
        {
            get
            {
                return iconSize;
            }
            set
            {
                iconSize = value;
            }
        }

        /// <summary>
        /// An image takes priority over an icon; zones are handled after either case, even when
        /// neither applies.
        /// </summary>
        public void GeoConversionsViewportChanged()
        {
            if (ImageMetadata != null)
            {
                ImageMetadata.TopLeftPoint = SilverlightAccess.PixelConverter.WorldToGeoCanvas(ImageMetadata.TopLeftLatitudeLongitude);
                Point bottomRightPoint = SilverlightAccess.PixelConverter.WorldToGeoCanvas(ImageMetadata.BottomRightLatitudeLongitude);
                // Absolute differences make the size independent of which corner lands higher or
                // further left on the canvas.
                ImageMetadata.Width = Math.Abs(ImageMetadata.TopLeftPoint.X - bottomRightPoint.X);
                ImageMetadata.Height = Math.Abs(ImageMetadata.TopLeftPoint.Y - bottomRightPoint.Y);
                NotifyPropertyChanged("ImageMetadata");
            }
            else if (Location != null)
            {
                IconData = new IconData();
                IconData.Height = IconData.Width = IconSize;                
                Point iconLocation = SilverlightAccess.PixelConverter.WorldToGeoCanvas(Location);
                IconData.PixelLocation = iconLocation;
                // Called with the current zoom so the icon transform matches the new location.
                UpdateRenderTransform(SilverlightAccess.VisualAccess.OnePixelWidthOnWorldCanvas);
                NotifyPropertyChanged("IconData");
            }
            // Both visibilities are announced on every call because either branch, or neither, may
            // have run.
            NotifyPropertyChanged("IconVisibility");
            NotifyPropertyChanged("ImageVisibility");

            if (ZoneOfInfluence == null) return;

            List<CanvasPointZOI> zois = new List<CanvasPointZOI>();
            // A single geometry whose outline is one point is treated as a point and skipped,
            // leaving any previous CanvasPointZOI in place. This test expects ZOIGeometries and
            // its first Outline to be non-null.
            if (ZoneOfInfluence.ZOIGeometries.Length == 1 && ZoneOfInfluence.ZOIGeometries[0].Outline.Length == 1)
                return;

            foreach (ZOIGeometry st in ZoneOfInfluence.ZOIGeometries)
            {
                PathGeometry pg = new PathGeometry();
                // Outlines of fewer than two points cannot form a line and are skipped.
                if (st.Outline == null || st.Outline.Length <= 1) continue;
                if (st.Outline[0] == null) //assume hole...left over from zoi file
                {
                    continue;
                }
                else
                {
                    // A figure is closed only when its first and last points match exactly; a ring
                    // that ends where it started closes.
                    PathFigure pf = new PathFigure() { StartPoint = SilverlightAccess.PixelConverter.WorldToGeoCanvas(st.Outline[0]), IsClosed = st.Outline[0].Latitude == st.Outline[st.Outline.Length - 1].Latitude && st.Outline[0].Longitude == st.Outline[st.Outline.Length - 1].Longitude };

                    PolyLineSegment pls = new PolyLineSegment();
                    // The loop re-adds the start point, so the polyline begins at the figure's own
                    // start.
                    foreach (LatitudeLongitude geoP in st.Outline)
                    {
                        pls.Points.Add(SilverlightAccess.PixelConverter.WorldToGeoCanvas(geoP));
                    }
                    pf.Segments.Add(pls);
                    pg.Figures.Add(pf);
                    // Holes become extra figures in the same PathGeometry, whose default even-odd
                    // fill rule leaves them unfilled. Each hole array must hold at least one
                    // point.
                    if (st.Holes != null)
                    {
                        foreach (LatitudeLongitude[] geoh in st.Holes)
                        {
                            PathFigure pfHole = new PathFigure() { StartPoint = SilverlightAccess.PixelConverter.WorldToGeoCanvas(geoh[0]), IsClosed = geoh[0].Latitude == geoh[geoh.Length - 1].Latitude && geoh[0].Longitude == geoh[geoh.Length - 1].Longitude };

                            PolyLineSegment plhs = new PolyLineSegment();
                            foreach (LatitudeLongitude geoHo in geoh)
                            {
                                plhs.Points.Add(SilverlightAccess.PixelConverter.WorldToGeoCanvas(geoHo));

                            }
                            pfHole.Segments.Add(plhs);
                            pg.Figures.Add(pfHole);

                        }
                    }

                    // Hover text and colours are copied now, so later changes to them show only
                    // after the next viewport change.
                    zois.Add(new CanvasPointZOI() { PathGeometry = pg, HoverText = HoverText, StrokeColor = StrokeColor, FillColor = FillColor });
                }
            }
            CanvasPointZOI = zois.ToArray();
            NotifyPropertyChanged("CanvasPointZOI");

        }

        #endregion location

        /// <summary>
        /// The three parts of InverseTransform, kept so they can be adjusted without rebuilding the
        /// group; null until first created.
        /// </summary>
        protected TranslateTransform LocationTransform { get; set; }
        protected ScaleTransform ScaleTransform { get; set; }
        protected TranslateTransform CenteringTransform { get; set; }

        #region visuals

        public string[] RevealerIds { get; set; }
        public bool InMainCanvas { get; set; }
        public double Opacity { get; private set;}

        System.Windows.Visibility active;
        public System.Windows.Visibility Active
        {
            get { return active; }
            set { active = value; }
        }

        System.Windows.Media.SolidColorBrush borderColor;
        public System.Windows.Media.SolidColorBrush BorderColor
        {
            get
            {
                return borderColor;
            }
            set
            {
                borderColor = value;
            }
        }
        
        string typeDisplayName;
        public string TypeDisplayName
        {
            get
            {
                return typeDisplayName;
            }
            set
            {
                typeDisplayName = value;
            }
        }


        #endregion visuals

        #region notifyPropertyStuff

        /// <summary>
        /// Raises nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing without a subscriber; otherwise hands this element to the handler.
        /// </summary>
        public void DoAnimate()
        {
            if (Animate != null)
                Animate(this);
        }

        public event Action<DepictionElement> Animate;
        #endregion

    }
}
