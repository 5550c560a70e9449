/*
 * The frame of a revealer on the map: its outline, a title bar with the revealer's buttons and
 * its opacity, a handle to move it and one to size it; minimized, only the tab of the product's
 * MiniRevealerTemplate, which brings it back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Depiction.UIElements.RevealerControls
{
    public partial class RevealerFrame : UserControl
    {
        public event Action<Vector> Moved;
        public event Action<Vector> Sized;

        public RevealerFrame()
        {
            InitializeComponent();
        }

        public void SetLook(bool circle, bool moveable, bool borderVisible, bool highlighted, bool minimized)
        {
            rectBorder.Visibility = borderVisible && !circle ? Visibility.Visible : Visibility.Collapsed;
            circleBorder.Visibility = borderVisible && circle ? Visibility.Visible : Visibility.Collapsed;
            rectBorder.StrokeThickness = circleBorder.StrokeThickness = highlighted ? 3 : 1;
            mover.IsEnabled = sizer.IsEnabled = moveable;
            full.Visibility = minimized ? Visibility.Collapsed : Visibility.Visible;
            mini.Visibility = minimized ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Mover_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Moved != null) Moved(new Vector(e.HorizontalChange, e.VerticalChange));
        }

        private void Sizer_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (Sized != null) Sized(new Vector(e.HorizontalChange, e.VerticalChange));
        }

    }
}
