/*
 * A published revealer: a window (rectangle or circle) on the map through which its own elements
 * show at its opacity. Left, Top, Width and Height are in world-canvas units; they come from the
 * published corners on each viewport change and are changed by dragging the window, after which
 * RecalculateClipGeometry gives the shape that clips the revealer's elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace DepictionSilverlight.Data
{
    public class RevealerMetadata : INotifyPropertyChanged
    {
        private Brush stroke = new SolidColorBrush(Colors.Orange);
        private double titleOpacity = .4;
        private Visibility visibility = Visibility.Visible;
        private double left, top, width, height;
        private Geometry clipGeometry;
        private IEnumerable<DepictionElement> elements;

        public LatitudeLongitude TopLeft { get; set; }
        public LatitudeLongitude BottomRight { get; set; }
        public string RevealerId { get; set; }
        public string RevealerName { get; set; }
        public double Opacity { get; set; }
        public bool IsRectangle { get; set; }
        /// <summary>Set by the viewer after the revealer's displayer is bound to it.</summary>
        public IEnumerable<DepictionElement> Elements { get { return elements; } set { elements = value; NotifyPropertyChanged("Elements"); } }

        public Brush Stroke { get { return stroke; } set { stroke = value; NotifyPropertyChanged("Stroke"); } }
        public double TitleOpacity { get { return titleOpacity; } set { titleOpacity = value; NotifyPropertyChanged("TitleOpacity"); } }
        /// <summary>Whether the revealer's elements show; the collapse button flips it.</summary>
        public Visibility Visibility { get { return visibility; } set { visibility = value; NotifyPropertyChanged("Visibility"); } }
        public double Left { get { return left; } set { left = value; NotifyPropertyChanged("Left"); } }
        public double Top { get { return top; } set { top = value; NotifyPropertyChanged("Top"); } }
        public double Width { get { return width; } set { width = value; NotifyPropertyChanged("Width"); } }
        public double Height { get { return height; } set { height = value; NotifyPropertyChanged("Height"); } }
        public Geometry ClipGeometry { get { return clipGeometry; } private set { clipGeometry = value; NotifyPropertyChanged("ClipGeometry"); } }

        public void GeoConversionsViewportChanged()
        {
            Point topLeft = SilverlightAccess.PixelConverter.WorldToGeoCanvas(TopLeft);
            Point bottomRight = SilverlightAccess.PixelConverter.WorldToGeoCanvas(BottomRight);
            Left = Math.Min(topLeft.X, bottomRight.X);
            Top = Math.Min(topLeft.Y, bottomRight.Y);
            Width = Math.Abs(bottomRight.X - topLeft.X);
            Height = Math.Abs(bottomRight.Y - topLeft.Y);
            RecalculateClipGeometry();
        }

        public void RecalculateClipGeometry()
        {
            if (IsRectangle)
                ClipGeometry = new RectangleGeometry { Rect = new Rect(Left, Top, Width, Height) };
            else
                ClipGeometry = new EllipseGeometry { Center = new Point(Left + Width / 2, Top + Height / 2), RadiusX = Width / 2, RadiusY = Height / 2 };
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
