/*
 * Places a raster image on the map by hand: the user drags, sizes and turns the image over the
 * map, and Done hands back its corners on the panel and its rotation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Depiction.UIElements.ImageRegistrationControls
{
    public class RegistrationCompleteEventArgs : EventArgs
    {
        public Point TopLeftPixelPosition { get; set; }
        public Point BottomRightPixelPosition { get; set; }
        public double Rotation { get; set; }
    }

    public partial class RegisterInPlaceWidget : UserControl
    {
        /// <summary>
        /// The canvas the widget puts itself on, and the coordinate space in which Done measures
        /// the image's corner.
        /// </summary>
        private readonly Canvas host;

        public event Action<RegistrationCompleteEventArgs> RegistrationComplete;
        public event Action RegistrationCancelled;

        public RegisterInPlaceWidget(Canvas host)
        {
            InitializeComponent();
            this.host = host;
            host.Children.Add(this);
            // Left and Top must be set before any drag, because the Mover handler adds to
            // Canvas.GetLeft/GetTop, which give NaN when unset, and NaN plus a change stays NaN.
            Canvas.SetLeft(this, 100);
            Canvas.SetTop(this, 100);
        }

        public void SetUpRegistrationImage(ImageSource source)
        {
            image.Source = source;
            rotation.Value = 0;
            // The width stays as it is and the height follows the image's proportions: a 300-wide
            // area with an 800×600 image becomes 225 high. With a null or zero-width source the
            // old height is kept.
            if (source != null && source.Width > 0)
                imageArea.Height = imageArea.Width * source.Height / source.Width;
        }

        private void Mover_DragDelta(object sender, DragDeltaEventArgs e)
        {
            Canvas.SetLeft(this, Canvas.GetLeft(this) + e.HorizontalChange);
            Canvas.SetTop(this, Canvas.GetTop(this) + e.VerticalChange);
        }

        private void Sizer_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Each side changes on its own, so this drag can change the proportions set above,
            // with 20 as the smallest width and height.
            imageArea.Width = Math.Max(20, imageArea.Width + e.HorizontalChange);
            imageArea.Height = Math.Max(20, imageArea.Height + e.VerticalChange);
        }

        private void Done_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            // The image's corner before its turn: undo the rotation about its centre, then place.
            var rotateBack = new RotateTransform(-rotation.Value, imageArea.Width / 2, imageArea.Height / 2);
            var topLeft = imageArea.TranslatePoint(rotateBack.Transform(new Point(0, 0)), host);
            var args = new RegistrationCompleteEventArgs
                           {
                               TopLeftPixelPosition = topLeft,
                               BottomRightPixelPosition = new Point(topLeft.X + imageArea.Width, topLeft.Y + imageArea.Height),
                               Rotation = rotation.Value
                           };
            // Collapsing only hides the widget, which stays in the host's Children.
            if (RegistrationComplete != null) RegistrationComplete(args);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Visibility = Visibility.Collapsed;
            if (RegistrationCancelled != null) RegistrationCancelled();
        }
    }
}
