/*
 * Keeps the screen-space layout of a map region (edges, size, window size, info bar position,
 * extent, coordinate text and blackout clip) as bindable properties that raise PropertyChanged on
 * every set. The constructor loads the embedded logo image and subscribes to the shared
 * VisualAccess notifications, so the outline thickness follows the zoom without callers setting
 * it.
 */
using System.Windows.Media;

namespace DepictionSilverlight {
    // The meta - Region is all the data that we have to render a region modulo 
    // all the actual data that we have to put into the region
    public class RegionMetaData : System.ComponentModel.INotifyPropertyChanged {
        public RegionMetaData() {
            // The resource name must match the embedded file's namespace-qualified name; the using
            // block closes the stream once SetSource has read it.
            using (var f = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("DepictionSilverlight.Icons.DepictionLogoWhite.png")) {
                var bmi = new System.Windows.Media.Imaging.BitmapImage();
                bmi.SetSource(f);
                DepictionLogoImageSource = bmi;
            }
            // Subscribing here ties StrokeThickness to later changes of
            // OnePixelWidthOnWorldCanvas; the current value is not applied until the next change,
            // so StrokeThickness starts at zero.
            SilverlightAccess.VisualAccess.PropertyChanged += VisualAccess_PropertyChanged;
        }

        private void VisualAccess_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName.Equals("OnePixelWidthOnWorldCanvas")) {
                // Keeps the outline two screen pixels wide: if one pixel spans 0.5 world units,
                // StrokeThickness becomes 1.0. The sender must be a VisualAccess or the cast
                // throws.
                this.StrokeThickness = 2 * ((DepictionSilverlight.VisualAccess)sender).OnePixelWidthOnWorldCanvas;
            }
        }
        // the parts of the region in screen space
        private double height;
        private string latLong;
        private double left;
        private double top;
        private double width;
        private double windowHeight;
        private double windowWidth;
        private double infoBarTop;
        private BoundingBox regionExtent;
        private double strokeThickness;
        public BoundingBox RegionExtent {
            get { return regionExtent; }
            set { regionExtent = value; NotifyPropertyChanged("RegionExtent"); }
        }
        public double StrokeThickness {
            get { return strokeThickness; }
            set { strokeThickness = value; NotifyPropertyChanged("StrokeThickness"); }
        }
        public string LatLong {
            get { return latLong; }
            set { latLong = value; NotifyPropertyChanged("LatLong"); }
        }
        public double Width {
            get { return width; }
            set { width = value; NotifyPropertyChanged("Width"); }
        }
        public double Height {
            get { return height; }
            set { height = value; NotifyPropertyChanged("Height"); }
        }
        public double Top {
            get { return top; }
            set { top = value; NotifyPropertyChanged("Top"); }
        }
        public double Left {
            get { return left; }
            set { left = value; NotifyPropertyChanged("Left"); }
        }
        /// <summary>
        /// Right and Bottom are not computed from Left and Width or Top and Height; each holds
        /// whatever was last assigned.
        /// </summary>
        double right;
        public double Right {
            get { return right; }
            set { right = value; NotifyPropertyChanged("Right"); }
        }
        double bottom;
        public double Bottom {
            get { return bottom; }
            set { bottom = value; NotifyPropertyChanged("Bottom"); }
        }

        public double WindowWidth {
            get { return windowWidth; }
            set { windowWidth = value; NotifyPropertyChanged("WindowWidth"); }
        }
        public double WindowHeight {
            get { return windowHeight; }
            set { windowHeight = value; NotifyPropertyChanged("WindowHeight"); }
        }
        public double InfoBarTop {
            get { return infoBarTop; }
            set { infoBarTop = value; NotifyPropertyChanged("InfoBarTop"); }
        }
        GeometryGroup regionBlackoutClip;
        public GeometryGroup RegionBlackoutClip {
            get { return regionBlackoutClip; }
            set { regionBlackoutClip = value; NotifyPropertyChanged("RegionBlackoutClip"); }
        }
        
        /// <summary>
        /// Set only in the constructor and raises no notification, since it is assigned before any
        /// view can bind.
        /// </summary>
        public System.Windows.Media.ImageSource DepictionLogoImageSource {
            get;
            private set;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Setters call this even when the value is unchanged, so bound views refresh on every
        /// assignment; with no handlers attached it does nothing.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName) {
            if (PropertyChanged != null) PropertyChanged(this,new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }

}
