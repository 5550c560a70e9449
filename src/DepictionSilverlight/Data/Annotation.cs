/*
 * A published annotation: its text, colours and the place and sizes it had on the desktop map.
 * GeoConversionsViewportChanged puts it on the world canvas: its top-left corner and width come
 * from the published corners, and its font and icon sizes keep the proportion to the map they
 * had when published (PixelHeightLon is the latitude one screen pixel spanned then).
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace DepictionSilverlight.Data
{
    public class Annotation : INotifyPropertyChanged
    {
        public LatitudeLongitude TopLeft { get; set; }
        public LatitudeLongitude BottomRight { get; set; }
        public double OriginalIconWidth { get; set; }
        public double OriginalPixelHeightLon { get; set; }
        public double OriginalFontSize { get; set; }
        /// <summary>Whether the annotation's text box shows.</summary>
        public Visibility Visibility { get; set; }
        /// <summary>Whether the annotation's text shows; Collapsed leaves only its frame.</summary>
        public Visibility Collapsed { get; set; }
        public SolidColorBrush BackgroundColor { get; set; }
        public SolidColorBrush ForegroundColor { get; set; }
        public string AnnotationText { get; set; }

        public double Left { get; private set; }
        public double Top { get; private set; }
        public double Width { get; private set; }
        public double FontSize { get; private set; }
        public double IconWidth { get; private set; }

        public void GeoConversionsViewportChanged()
        {
            var converter = SilverlightAccess.PixelConverter;
            Point topLeft = converter.WorldToGeoCanvas(TopLeft);
            Point topRight = converter.WorldToGeoCanvas(BottomRight);
            Point onePixelDown = converter.WorldToGeoCanvas(new LatitudeLongitude(TopLeft.Latitude - OriginalPixelHeightLon, TopLeft.Longitude));
            // World-canvas units that one screen pixel of the publishing map covers here.
            double publishedPixel = Math.Abs(onePixelDown.Y - topLeft.Y);
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = Math.Abs(topRight.X - topLeft.X);
            FontSize = OriginalFontSize * publishedPixel;
            IconWidth = OriginalIconWidth * publishedPixel;
            foreach (var name in new[] { "Left", "Top", "Width", "FontSize", "IconWidth" })
                NotifyPropertyChanged(name);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
