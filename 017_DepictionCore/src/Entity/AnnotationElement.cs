/*
 * A note the user writes on the map at a pixel place of the world canvas.
 */
using System.ComponentModel;
using System.Windows;
using Depiction.UI.Core.Interface;

namespace Depiction.Core.Entity
{
    public class AnnotationElement : IAnnotationElement, INotifyPropertyChanged
    {
        private string annotationText;
        private Point pixelLocation;
        private double currentOnePixelInWorldCanvasCoordinates;

        public AnnotationElement(double currentOnePixelInWorldCanvasCoordinates)
        {
            this.currentOnePixelInWorldCanvasCoordinates = currentOnePixelInWorldCanvasCoordinates;
        }

        public string AnnotationText { get { return annotationText; } set { Change(ref annotationText, value, "AnnotationText"); } }

        public Point PixelLocation { get { return pixelLocation; } set { Change(ref pixelLocation, value, "PixelLocation"); } }

        public double CurrentOnePixelInWorldCanvasCoordinates { get { return currentOnePixelInWorldCanvasCoordinates; } set { Change(ref currentOnePixelInWorldCanvasCoordinates, value, "CurrentOnePixelInWorldCanvasCoordinates"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Change<T>(ref T field, T value, string propertyName)
        {
            field = value;
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
