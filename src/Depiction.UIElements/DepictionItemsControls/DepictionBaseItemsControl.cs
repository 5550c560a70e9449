/*
 * The layers a displayer (the backdrop or a revealer) draws its elements in: icons, zones of
 * influence, images, annotations and labels, each an items control on the world canvas whose
 * item template comes from the element templates merged into the canvas's resources. A displayer's
 * images lie lowest, then its zones, icons, annotations and labels. Layers of revealers lie above
 * the backdrop's, and a selected revealer's above the others. Items that can
 * be dragged are moved with the mouse; the drop raises MoveDraggableCommand (parameter: the item
 * and its new place) so the move can be undone.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Depiction.API.ValueObject;
using Depiction.UI.Core.Interface;

namespace Depiction.UIElements.DepictionItemsControls
{
    public enum DepictionControlType
    {
        Page,
        Revealer,
        InRevealerSelected
    }

    public abstract class DepictionBaseItemsControl : ItemsControl
    {
        public static readonly RoutedUICommand MoveDraggableCommand = new RoutedUICommand("Move", "MoveDraggable", typeof(DepictionBaseItemsControl));

        private const int LayerCount = 5;
        private readonly int layer;
        private DepictionControlType controlType;
        private IDraggable dragged;
        private Point dragStart;
        private Point originalLocation;

        /// <summary>
        /// Items of a positioned layer stand at their PixelLocation; the others draw in world
        /// pixels from the canvas's origin. The layer is the place in its displayer's stack, 0 lowest.
        /// </summary>
        protected DepictionBaseItemsControl(FrameworkElement resourceLocation, IElementDisplayer displayer, string templateKey, bool positioned, int layer)
        {
            this.layer = layer;
            Displayer = displayer;
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(Canvas)));
            if (resourceLocation != null) ItemTemplate = resourceLocation.TryFindResource(templateKey) as DataTemplate;
            var container = new Style(typeof(ContentPresenter));
            container.Setters.Add(new Setter(Panel.ZIndexProperty, new Binding("ZIndex")));
            if (positioned)
            {
                container.Setters.Add(new Setter(Canvas.LeftProperty, new Binding("PixelLocation.X")));
                container.Setters.Add(new Setter(Canvas.TopProperty, new Binding("PixelLocation.Y")));
            }
            ItemContainerStyle = container;
        }

        public IElementDisplayer Displayer { get; private set; }
        public string ParentID { get; set; }

        public DepictionControlType ControlType
        {
            get { return controlType; }
            set
            {
                controlType = value;
                Panel.SetZIndex(this, (int)value * LayerCount + layer);
            }
        }

        public void SetControlForDragAndDrop()
        {
            PreviewMouseLeftButtonDown += StartDrag;
            PreviewMouseMove += Drag;
            PreviewMouseLeftButtonUp += Drop;
        }

        private void StartDrag(object sender, MouseButtonEventArgs e)
        {
            var source = e.OriginalSource as FrameworkElement;
            dragged = source == null ? null : source.DataContext as IDraggable;
            if (dragged == null) return;
            dragStart = e.GetPosition(this);
            originalLocation = dragged.PixelLocation;
        }

        private void Drag(object sender, MouseEventArgs e)
        {
            if (dragged == null || e.LeftButton != MouseButtonState.Pressed) return;
            var now = e.GetPosition(this);
            if (!IsMouseCaptured) CaptureMouse();
            dragged.PixelLocation = originalLocation + (now - dragStart);
        }

        private void Drop(object sender, MouseButtonEventArgs e)
        {
            if (dragged == null) return;
            var moved = dragged;
            dragged = null;
            if (!IsMouseCaptured) return;
            ReleaseMouseCapture();
            var newLocation = moved.PixelLocation;
            moved.PixelLocation = originalLocation;
            MoveDraggableCommand.Execute(new KeyValuePair<IDraggable, Point>(moved, newLocation), this);
            e.Handled = true;
        }
    }

    public class DepictionIconItemsControl : DepictionBaseItemsControl
    {
        public DepictionIconItemsControl(FrameworkElement resourceLocation, IElementDisplayer displayer)
            : base(resourceLocation, displayer, "IconElementTemplate", true, 2) { }
    }

    public class DepictionZOIItemsControl : DepictionBaseItemsControl
    {
        public DepictionZOIItemsControl(FrameworkElement resourceLocation, IElementDisplayer displayer)
            : base(resourceLocation, displayer, "ZOIElementTemplate", false, 1) { }
    }

    public class DepictionImageItemsControl : DepictionBaseItemsControl
    {
        public DepictionImageItemsControl(FrameworkElement resourceLocation, IElementDisplayer displayer)
            : base(resourceLocation, displayer, "ImageElementTemplate", false, 0) { }
    }

    public class DepictionAnnotationItemsControl : DepictionBaseItemsControl
    {
        public DepictionAnnotationItemsControl(FrameworkElement resourceLocation, IElementDisplayer displayer)
            : base(resourceLocation, displayer, "AnnotationElementTemplate", true, 3) { }
    }

    /// <summary>
    /// The labels shown on the map, one for each element whose label the user asked for.
    /// </summary>
    public class DepictionLabelsItemsControl : DepictionBaseItemsControl
    {
        // the backdrop's or revealer's save reads the shown labels as a ThreadSafeObservableCollection
        private readonly ThreadSafeObservableCollection<ILabelElement> labels = new ThreadSafeObservableCollection<ILabelElement>();

        public DepictionLabelsItemsControl(FrameworkElement resourceLocation, IElementDisplayer displayer)
            : base(resourceLocation, displayer, "LabelElementTemplate", true, 4)
        {
            ItemsSource = labels;
        }

        public void LoadLabelElement(ILabelElement label)
        {
            if (!labels.Contains(label)) labels.Add(label);
        }

        /// <summary>
        /// Shows the label, or hides it when it is shown already and showing isn't forced; true
        /// when the label is shown afterwards.
        /// </summary>
        public bool ShowLabel(ILabelElement label, bool showNoMatterWhat)
        {
            if (!labels.Contains(label))
            {
                labels.Add(label);
                return true;
            }
            if (showNoMatterWhat) return true;
            labels.Remove(label);
            return false;
        }
    }
}
