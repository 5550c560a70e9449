/*
 * The clip window of a revealer: the rectangle (or the circle in it) that the revealer's layers
 * are clipped to, and its frame on the map, through which the user moves and sizes it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.RevealerStuff;

namespace Depiction.UIElements.RevealerControls
{
    public class RectClipController : IClipController, INotifyPropertyChanged
    {
        /// <summary>
        /// The one frame drawn for this clip window; AddClipToPanel puts it into at most one panel.
        /// </summary>
        private readonly RevealerFrame frame = new RevealerFrame();
        private RevealerShape shape = RevealerShape.Rect;
        private bool moveable = true;
        private bool borderVisible = true;
        private bool highlighted;
        private bool minimized;
        private Rect rect;
        private Geometry clipGeometry;

        public event PropertyChangedEventHandler PropertyChanged;

        public RectClipController(Rect rect, IRevealer revealer)
        {
            frame.DataContext = revealer;
            // Drags on the frame come in as deltas. Each builds a new rectangle and passes it
            // through ReAdjustClipperRegion, so the frame, ClipGeometry and the Rect notification
            // stay in step.
            frame.Moved += delta => ReAdjustClipperRegion(Offset(this.rect, delta));
            // Sizing keeps the top-left corner where it is and each side at least 20: for a 100×50
            // rect, a drag of (-90, -40) gives 20×20.
            frame.Sized += delta => ReAdjustClipperRegion(new Rect(this.rect.X, this.rect.Y, Math.Max(20, this.rect.Width + delta.X), Math.Max(20, this.rect.Height + delta.Y)));
            // The constructor runs the same path as a drag, so ClipGeometry and the frame's place
            // exist before anyone reads them.
            ReAdjustClipperRegion(rect);
        }

        public RevealerShape RevealerShape
        {
            get { return shape; }
            // A change of shape rebuilds the geometry, which raises ClipGeometry; the flags below
            // only redraw the frame and raise no notification.
            set { shape = value; UpdateGeometry(); }
        }

        public bool Moveable
        {
            get { return moveable; }
            set { moveable = value; UpdateFrame(); }
        }

        public bool BorderVisible
        {
            get { return borderVisible; }
            set { borderVisible = value; UpdateFrame(); }
        }

        public bool Highlighted
        {
            get { return highlighted; }
            set { highlighted = value; UpdateFrame(); }
        }

        public Rect Rect
        {
            get { return rect; }
        }

        public Geometry ClipGeometry
        {
            get { return clipGeometry; }
            set { clipGeometry = value; Notify("ClipGeometry"); }
        }

        /// <summary>
        /// The field is set first because UpdateGeometry reads it. Canvas.SetLeft/SetTop only take
        /// effect while the frame sits in a Canvas. "Rect" is raised after "ClipGeometry".
        /// </summary>
        public void ReAdjustClipperRegion(Rect newRect)
        {
            rect = newRect;
            Canvas.SetLeft(frame, rect.Left);
            Canvas.SetTop(frame, rect.Top);
            frame.Width = rect.Width;
            frame.Height = rect.Height;
            UpdateGeometry();
            Notify("Rect");
        }

        public void AddClipToPanel(Panel panel)
        {
            // If the frame already has a parent, even another panel, nothing is added.
            if (frame.Parent == null) panel.Children.Add(frame);
        }

        public void RemoveClipFromPanel(Panel panel)
        {
            panel.Children.Remove(frame);
        }

        public void MaximizeClipControl()
        {
            minimized = false;
            UpdateFrame();
        }

        public void MinimizeClipControl()
        {
            // Minimizing changes only the frame's look; the rectangle and the clip geometry stay
            // the same.
            minimized = true;
            UpdateFrame();
        }

        private static Rect Offset(Rect source, Vector delta)
        {
            // Rect is a struct, so Offset moves the copy passed in, and the field changes only
            // when ReAdjustClipperRegion assigns the result.
            source.Offset(delta);
            return source;
        }

        private void UpdateGeometry()
        {
            // A circle is the ellipse inscribed in the rectangle; any other shape value clips to
            // the rectangle itself.
            ClipGeometry = shape == RevealerShape.Circle
                               ? new EllipseGeometry(rect)
                               : (Geometry)new RectangleGeometry(rect);
            UpdateFrame();
        }

        private void UpdateFrame()
        {
            frame.SetLook(shape == RevealerShape.Circle, moveable, borderVisible, highlighted, minimized);
        }

        private void Notify(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
