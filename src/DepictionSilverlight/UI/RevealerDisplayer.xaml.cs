/*
 * Moves the revealer windows declared in the control's holding grid into the control's parent
 * panel once loaded, binding their data context to the control's own. Thumbs inside each window
 * edit its RevealerMetadata: a thumb whose name contains "main" moves the window, and edge-named
 * thumbs resize it, after which the clip geometry is recalculated. Moving the pointer over a main
 * thumb finds the front-most DepictionElement beneath it and shows that element's hover text in a
 * tooltip attached to this control. Drag start and drag end detach and reattach the mouse-move
 * handler, so no element lookup runs while a window is being dragged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;
using System.Windows.Media;

using DepictionSilverlight.Data;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;

namespace DepictionSilverlight.UI
{
  public partial class RevealerDisplayer : UserControl
  {
    /// <summary>
    /// Closes the tooltip three seconds after it starts; only a pointer move that finds no tooltip
    /// attached yet starts it.
    /// </summary>
    private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
    public RevealerDisplayer()
    {
      InitializeComponent();
      Loaded += RevealerDisplayer_Loaded;
      // Z-index 300 places the control above Canvas siblings that have a lower z-index.
      Canvas.SetZIndex(this, 300);
      timer.Tick += timer_Tick;
      timer.Interval = new System.TimeSpan(0, 0, 3);
    }
    void timer_Tick(object sender, EventArgs e)
    {
      ToolTip tt = ToolTipService.GetToolTip(this) as ToolTip;
      if (tt != null) tt.IsOpen = false;
      timer.Stop();
    }
    private void RevealerDisplayer_Loaded(object sender, RoutedEventArgs e)
    {
      if (Parent == null) return;
      // Only a Panel parent can take the moved children; with any other parent they stay in the
      // holding grid.
      Panel parent = Parent as Panel;
      if (parent == null) return;
      // Always takes index 0 because each removal shifts the remaining children down, so the loop
      // ends once the grid is empty.
      while (RevealerHoldingGrid.Children.Count != 0)
      {
        UIElement child = RevealerHoldingGrid.Children[0];
        RevealerHoldingGrid.Children.Remove(child);
        parent.Children.Add(child);
        ItemsControl icChild = child as ItemsControl;
        // The Tag gives an ItemsControl child a reference back to this control.
        if (icChild != null) icChild.Tag = this;
        Canvas.SetZIndex(child, Canvas.GetZIndex(child) + 1);
        // The moved children leave this control's tree, so this binding is what keeps their
        // DataContext following the control's own.
        Binding binding = new Binding("DataContext");
        binding.Source = this;
        BindingOperations.SetBinding(child, FrameworkElement.DataContextProperty, binding);
      }
    }
    private void mouseEnter(object sender, MouseEventArgs e)
    {
      RevealerMetadata rm = ((FrameworkElement)sender).DataContext as RevealerMetadata;
      if (rm != null) rm.Stroke = new SolidColorBrush(Colors.Red);
    }
    private void mouseLeave(object sender, MouseEventArgs e)
    {
      RevealerMetadata rm = ((FrameworkElement)sender).DataContext as RevealerMetadata;
      if (rm == null) return;
      rm.Stroke = new SolidColorBrush(Colors.Orange);
      // Leaving dims the title to 0.4 and sets the stroke back to orange after the red set on
      // entry.
      rm.TitleOpacity = .4;
      ToolTip tt = ToolTipService.GetToolTip(this) as ToolTip;
      if (tt != null) tt.IsOpen = false;
    }
    private void collapseButton_Click(object sender, RoutedEventArgs e)
    {
      Button clickedButton = sender as Button;
      if (clickedButton == null) return;
      RevealerMetadata rm = ((FrameworkElement)clickedButton).DataContext as RevealerMetadata;
      if (rm == null) return;

      // Each click flips between Visible and Collapsed.
      rm.Visibility = (rm.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
    }
    private void contentLoaded(object sender, RoutedEventArgs e)
    {
      ContentControl cc = sender as ContentControl;
      if (cc == null) return;
      RevealerMetadata rm = ((FrameworkElement)cc).DataContext as RevealerMetadata;
      if (rm == null) return;
      // The template is chosen per item from IsRectangle when its content loads.
      cc.Template = rm.IsRectangle ? rectangleRevealer : ellipseRevealer;
    }
    private void dragThumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
      FrameworkElement thumb = (FrameworkElement)sender;
      string name = thumb.Name;
      RevealerMetadata rmd = thumb.DataContext as RevealerMetadata;
      if (rmd == null) return;

      double left = rmd.Left;
      double top = rmd.Top;
      double w = rmd.Width;
      double h = rmd.Height;
      double dx = e.HorizontalChange;
      double dy = e.VerticalChange;
      // Each edge accepts only sizes above zero.
      int minSize = 0;
      int minHeight = 0;

      // Names without "main" are matched case-insensitively, so a corner name holding both "top"
      // and "left" resizes on both axes in one drag.
      if (name == null || name.Contains("main"))
      {
        left += dx;
        top += dy;
      }
      else
      {
        if (name.ToLower().Contains("left"))
        {
          // The left edge moves while the right edge stays put: Left 100, Width 50 and dx 10 give
          // Left 110, Width 40.
          w -= dx;
          if (w > minSize)
          {
            left += dx;
            rmd.Width = w;
            // Round windows keep width equal to height, so the last accepted axis sets both.
            if (!rmd.IsRectangle)
            {
              rmd.Height = w;
            }
          }
        }
        else if (name.ToLower().Contains("right"))
        {
          w += dx;
          if (w > minSize)
          {
            rmd.Width = w;
            if (!rmd.IsRectangle)
            {
              rmd.Height = w;
            }
          }
        }
        if (name.ToLower().Contains("top"))
        {
          // Mirrors the left edge: dragging the top edge down by dy shrinks the height by dy and
          // moves Top down by dy.
          h -= dy;
          if (h > minHeight)
          {
            rmd.Height = h;
            top += dy;
            if (!rmd.IsRectangle)
            {
              rmd.Width = h;
            }
          }
        }
        else if (name.ToLower().Contains("bottom"))
        {
          h += dy;
          if (h > minHeight)
          {
            rmd.Height = h;
            if (!rmd.IsRectangle)
            {
              rmd.Width = h;
            }
          }
        }
      }
      // Left and Top change only on a move or an accepted left or top resize; otherwise the old
      // values are written back.
      rmd.Left = left;
      rmd.Top = top;
      rmd.RecalculateClipGeometry();
    }
    private UIElement lastHoverElement;
    private void main_MouseMove(object sender, MouseEventArgs e)
    {
      Thumb t = sender as Thumb;
      // A thumb that is still dragging skips the lookup.
      if (t != null && t.IsDragging) return;

      bool found = false;
      string hoverText = null;
      IEnumerable<UIElement> elements = DepictionViewer.Instance.FindElementsAtMousePosition(e);
      UIElement element = null;

      // Go through the possibly-overlapping elements found at the current mouse position one at a time from front to back until the first DepictionElement is found
      foreach (UIElement elem in elements)
      {
        FrameworkElement fe = elem as FrameworkElement;
        if (fe == null || fe.DataContext == null) continue;

        if (fe.DataContext is DepictionElement)
        {
          element = elem;
          hoverText = ((DepictionElement)fe.DataContext).HoverText;
          found = true;
          break;
        }
      }

      ToolTip tt = ToolTipService.GetToolTip(this) as ToolTip;
      if (tt != null)
      {
        if (found && !string.IsNullOrEmpty(hoverText))
        {
          // The tooltip is refreshed only when the element under the pointer changes; closing it
          // and reopening it makes it show the new content.
          if (element != lastHoverElement)
          {
            lastHoverElement = element;
            tt.Content = hoverText;
            tt.IsOpen = false;
            tt.IsOpen = true;
          }
        }
        else
        {
          // Clearing the remembered element means returning to the same element reopens its
          // tooltip.
          lastHoverElement = null;
          tt.Content = string.Empty;
          tt.IsOpen = false;
        }
      }
      else
      {
        if (found && !string.IsNullOrEmpty(hoverText))
        {
          // The first hit creates the tooltip without opening it; a later move opens it through
          // the branch above.
          tt = new ToolTip() { Content = hoverText };
          ToolTipService.SetToolTip(this, tt);
        }
        timer.Start();
      }
    }
    private void main_DragStarted(object sender, DragStartedEventArgs e)
    {
      Thumb t = (Thumb)sender;
      // Detached for the length of the drag and reattached on completion, so a drag never triggers
      // a hover lookup.
      t.MouseMove -= main_MouseMove;
    }

    private void main_DragCompleted(object sender, DragCompletedEventArgs e)
    {
      Thumb t = (Thumb)sender;
      t.MouseMove += main_MouseMove;
    }
  }
}
