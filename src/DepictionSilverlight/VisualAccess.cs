/*
 * Holds the size of one screen pixel in world-canvas units and raises PropertyChanged whenever it
 * is set, so listeners can rescale pixel-based drawing.
 */
using System.Diagnostics.CodeAnalysis;

namespace DepictionSilverlight {
    public class VisualAccess :System.ComponentModel.INotifyPropertyChanged {
        private double onePixelWidthOnWorldCanvas;
        public double OnePixelWidthOnWorldCanvas {
            get { return onePixelWidthOnWorldCanvas; }
            set { onePixelWidthOnWorldCanvas = value; NotifyPropertyChanged("OnePixelWidthOnWorldCanvas"); }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public so callers can raise notifications by name; it does nothing when no handler is
        /// attached.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName) {
            if (PropertyChanged != null) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
