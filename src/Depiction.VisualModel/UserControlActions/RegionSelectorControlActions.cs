/*
 * Builds the frame as a red-bordered Border over a grid whose children stack in this order: an
 * invisible mover Thumb, the name label, the button, and a small corner Thumb for sizing. Later
 * children lie on top, so the button and the corner take clicks before the mover does. Both thumbs
 * feed their drag deltas into MoveBy. This class never adds the frame to HostCanvas; the caller
 * places RegionSelectorVisual, and CreateRegion removes it. Map places are reckoned on the map
 * panel, so the host canvas's offset cancels out.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Depiction.API.ValueObject;
using Depiction.UI.Core.Factory;
using Depiction.VisualModel.Command;

namespace Depiction.VisualModel.UserControlActions
{
    /// <summary>
    /// The frame the user moves and sizes over the map to choose the area of a new story. Its button
    /// checks the area (CreateRegionCommand.VerifyValidRegionArea and VerifyLargeRegionArea) and
    /// hands it on through RegionCreated.
    /// </summary>
    public class RegionSelectorControlActions
    {
        private readonly CompositeCoordinateConverter screenConverter;
        private readonly TextBlock nameText = new TextBlock { Foreground = Brushes.White, Margin = new Thickness(4) };

        public event Action<BoundingBox> RegionCreated;

        public RegionSelectorControlActions(Canvas hostCanvas, CompositeCoordinateConverter screenConverter)
        {
            HostCanvas = hostCanvas;
            this.screenConverter = screenConverter;

            // Opacity 0 hides the thumb but keeps it hit-testable. With no size set, it stretches
            // over the whole grid, so dragging anywhere in the frame moves it.
            var mover = new Thumb { Opacity = 0, Cursor = System.Windows.Input.Cursors.SizeAll };
            mover.DragDelta += (s, e) => MoveBy(e.HorizontalChange, e.VerticalChange, 0, 0);
            var sizer = new Thumb { Width = 12, Height = 12, HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Bottom, Cursor = System.Windows.Input.Cursors.SizeNWSE };
            sizer.DragDelta += (s, e) => MoveBy(0, 0, e.HorizontalChange, e.VerticalChange);
            var useButton = new Button { Content = "Use this area", HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            useButton.Click += (s, e) => CreateRegion();

            var grid = new Grid();
            grid.Children.Add(mover);
            // The label ignores hit tests, so a drag that starts on it reaches the mover
            // underneath.
            grid.Children.Add(new Border { Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)), VerticalAlignment = VerticalAlignment.Top, Child = nameText, IsHitTestVisible = false });
            grid.Children.Add(useButton);
            grid.Children.Add(sizer);
            RegionSelectorVisual = new Border { BorderBrush = Brushes.Red, BorderThickness = new Thickness(2), Background = new SolidColorBrush(Color.FromArgb(0x20, 0xFF, 0, 0)), Child = grid };
        }

        public Canvas HostCanvas { get; private set; }
        public FrameworkElement RegionSelectorVisual { get; private set; }

        public string RegionName
        {
            get { return nameText.Text; }
            set { nameText.Text = value; }
        }

        /// <summary>The map place of the frame's top left corner.</summary>
        public LatitudeLongitude GeoPosition
        {
            get { return ToWorld(TopLeft); }
            set
            {
                // The reverse of ToWorld: the place becomes a point on the map panel, which is
                // then translated onto the host canvas.
                var point = VisualAccess.WorldCanvasHolderGrid.TranslatePoint(screenConverter.WorldToGeoCanvas(value), HostCanvas);
                Canvas.SetLeft(RegionSelectorVisual, point.X);
                Canvas.SetTop(RegionSelectorVisual, point.Y);
            }
        }

        private Point TopLeft
        {
            get
            {
                double left = Canvas.GetLeft(RegionSelectorVisual), top = Canvas.GetTop(RegionSelectorVisual);
                // An unset Canvas.Left or Top reads as NaN and is counted as 0 here, keeping the
                // sums in MoveBy and CreateRegion finite.
                return new Point(double.IsNaN(left) ? 0 : left, double.IsNaN(top) ? 0 : top);
            }
        }

        /// <summary>
        /// The map place of a point of the host canvas, measured on the panel that holds the map (the
        /// screen converter's panel), not on the host canvas, which sits below the menu bar.
        /// </summary>
        private LatitudeLongitude ToWorld(Point onHost)
        {
            return screenConverter.GeoCanvasToWorld(HostCanvas.TranslatePoint(onHost, VisualAccess.WorldCanvasHolderGrid));
        }

        private void MoveBy(double dx, double dy, double dWidth, double dHeight)
        {
            var topLeft = TopLeft;
            // The mover passes zero size changes and the sizer passes zero offsets, so sizing
            // keeps the top-left corner in place.
            Canvas.SetLeft(RegionSelectorVisual, topLeft.X + dx);
            Canvas.SetTop(RegionSelectorVisual, topLeft.Y + dy);
            // Neither side goes below 20. For example, a frame 100 wide dragged 90 to the left
            // becomes 20 wide, not 10.
            RegionSelectorVisual.Width = Math.Max(20, RegionSelectorVisual.Width + dWidth);
            RegionSelectorVisual.Height = Math.Max(20, RegionSelectorVisual.Height + dHeight);
        }

        private void CreateRegion()
        {
            var topLeft = TopLeft;
            // Both corners are converted on their own, so the box follows the map's projection.
            // MapImageSize keeps the frame's on-screen size.
            var box = new BoundingBox(ToWorld(topLeft), ToWorld(new Point(topLeft.X + RegionSelectorVisual.Width, topLeft.Y + RegionSelectorVisual.Height)))
                          { MapImageSize = new Size(RegionSelectorVisual.Width, RegionSelectorVisual.Height) };
            // If either check refuses the area, the frame stays on the canvas and no event is
            // raised, so the user can adjust it and press again.
            if (!CreateRegionCommand.VerifyValidRegionArea(box) || !CreateRegionCommand.VerifyLargeRegionArea(box)) return;
            // The frame is removed before RegionCreated fires, so handlers already see the canvas
            // without it.
            HostCanvas.Children.Remove(RegionSelectorVisual);
            if (RegionCreated != null) RegionCreated(box);
        }
    }
}
