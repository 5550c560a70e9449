/*
 * A note the user writes on the map at a pixel place of the world canvas, in its colours; it can be
 * collapsed to its frame.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Depiction.UI.Core.Interface;

namespace Depiction.Core.Entity
{
    public class AnnotationElement : IAnnotationElement, INotifyPropertyChanged
    {
        private string annotationText;
        private Point pixelLocation;
        private double currentOnePixelInWorldCanvasCoordinates;
        // The brushes are kept frozen: the story is saved and loaded on other threads than the screen's.
        private SolidColorBrush backgroundColor = Brushes.LightYellow;
        private SolidColorBrush foregroundColor = Brushes.Black;
        private Visibility visibility = Visibility.Visible;
        private Visibility collapsed = Visibility.Visible;
        private double fontSize = 12;
        private double iconSize = 24;
        private double width = 200;

        public AnnotationElement(double currentOnePixelInWorldCanvasCoordinates)
        {
            this.currentOnePixelInWorldCanvasCoordinates = currentOnePixelInWorldCanvasCoordinates;
        }

        public string AnnotationText { get { return annotationText; } set { Change(ref annotationText, value, "AnnotationText"); } }

        public Point PixelLocation { get { return pixelLocation; } set { Change(ref pixelLocation, value, "PixelLocation"); } }

        public double CurrentOnePixelInWorldCanvasCoordinates { get { return currentOnePixelInWorldCanvasCoordinates; } set { Change(ref currentOnePixelInWorldCanvasCoordinates, value, "CurrentOnePixelInWorldCanvasCoordinates"); } }

        public SolidColorBrush BackgroundColor { get { return backgroundColor; } set { Change(ref backgroundColor, Frozen(value), "BackgroundColor"); } }
        public SolidColorBrush ForegroundColor { get { return foregroundColor; } set { Change(ref foregroundColor, Frozen(value), "ForegroundColor"); } }
        public Visibility Visibility { get { return visibility; } set { Change(ref visibility, value, "Visibility"); } }
        /// <summary>Collapsed when only the note's frame shows.</summary>
        public Visibility Collapsed { get { return collapsed; } set { Change(ref collapsed, value, "Collapsed"); } }
        public double FontSize { get { return fontSize; } set { Change(ref fontSize, value, "FontSize"); } }
        public double IconSize { get { return iconSize; } set { Change(ref iconSize, value, "IconSize"); } }
        /// <summary>The width of the note in pixels of the world canvas.</summary>
        public double Width { get { return width; } set { Change(ref width, value, "Width"); } }
        public bool AnnotationDialogVisible { get; set; }

        /// <summary>
        /// The canvas's origin stays where the projection puts it, so after a load the note's pixel
        /// place holds: the views are told to place it again on the rebuilt canvas.
        /// </summary>
        public void CorrectPixelLocationForOffset()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("PixelLocation"));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private static SolidColorBrush Frozen(SolidColorBrush brush)
        {
            return brush == null || brush.IsFrozen ? brush : (SolidColorBrush)brush.GetAsFrozen();
        }

        private void Change<T>(ref T field, T value, string propertyName)
        {
            field = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
