/*
 * Offers a navigation widget whose pan and zoom buttons act on the map only by raising the Pan and
 * Zoom events, which a host must subscribe to. The centre donut hole is the exception: it
 * recenters DepictionViewer.Instance directly on the centre of its region extent. Hover handlers
 * raise the opacity of a button or of the inner grid to full while the pointer is over it and fade
 * it again on leave.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;

namespace DepictionSilverlight.UI
{
  public partial class NavigationControl : UserControl
  {
    /// <summary>
    /// Resting opacities are 0.5 for the panel and 0.4 for the buttons; foregroundOpacity, at 1.0,
    /// applies while the pointer is over them.
    /// </summary>
    const double panelBackgroundOpacity = 0.5;
    const double buttonBackgroundOpacity = 0.4;
    const double foregroundOpacity = 1.0;

    public NavigationControl()
    {
      InitializeComponent();

      // All handlers are attached here in code, so dropping a line silences that button or hover
      // effect.
      zoomInButton.Click += zoomInButton_Click;
      zoomOutButton.Click += zoomOutButton_Click;

      panLeftButton.Click += panLeftButton_Click;
      panUpButton.Click += panUpButton_Click;
      panRightButton.Click += panRightButton_Click;
      panDownButton.Click += panDownButton_Click;

      zoomInButton.MouseEnter += button_MouseEnter;
      zoomInButton.MouseLeave += button_MouseLeave;

      zoomOutButton.MouseEnter += button_MouseEnter;
      zoomOutButton.MouseLeave += button_MouseLeave;

      panLeftButton.MouseEnter += button_MouseEnter;
      panLeftButton.MouseLeave += button_MouseLeave;

      panUpButton.MouseEnter += button_MouseEnter;
      panUpButton.MouseLeave += button_MouseLeave;

      panRightButton.MouseEnter += button_MouseEnter;
      panRightButton.MouseLeave += button_MouseLeave;

      panDownButton.MouseEnter += button_MouseEnter;
      panDownButton.MouseLeave += button_MouseLeave;

      navWidgetInnerGrid.MouseEnter += navWidgetInnerGrid_MouseEnter;
      navWidgetInnerGrid.MouseLeave += navWidgetInnerGrid_MouseLeave;

      donutHole.Click += donutHole_Click;
    }

    /// <summary>
    /// Works with no subscriber at all because it calls the viewer singleton instead of raising an
    /// event.
    /// </summary>
    private static void donutHole_Click(object sender, RoutedEventArgs e)
    {
      if (DepictionViewer.Instance.TransGroup == null) return;
      DepictionViewer.Instance.CenterOnPoint(DepictionViewer.Instance.regionMetaData.RegionExtent.Center);
    }

    /// <summary>
    /// One handler pair serves all six buttons, and the sender decides which button changes.
    /// </summary>
    private static void button_MouseEnter(object sender, MouseEventArgs e)
    {
      FrameworkElement fe = (FrameworkElement)sender;
      fe.Opacity = foregroundOpacity;
    }

    private static void button_MouseLeave(object sender, MouseEventArgs e)
    {
      FrameworkElement fe = (FrameworkElement)sender;
      fe.Opacity = buttonBackgroundOpacity;
    }

    private static void navWidgetInnerGrid_MouseEnter(object sender, MouseEventArgs e)
    {
      FrameworkElement fe = (FrameworkElement)sender;
      fe.Opacity = foregroundOpacity;
    }

    private static void navWidgetInnerGrid_MouseLeave(object sender, MouseEventArgs e)
    {
      FrameworkElement fe = (FrameworkElement)sender;
      fe.Opacity = panelBackgroundOpacity;
    }

    private void panLeftButton_Click(object sender, RoutedEventArgs e)
    {
      RaisePan(NavigationControlPanDirection.Left);
    }

    private void panUpButton_Click(object sender, RoutedEventArgs e)
    {
      RaisePan(NavigationControlPanDirection.Up);
    }

    private void panRightButton_Click(object sender, RoutedEventArgs e)
    {
      RaisePan(NavigationControlPanDirection.Right);
    }

    private void panDownButton_Click(object sender, RoutedEventArgs e)
    {
      RaisePan(NavigationControlPanDirection.Down);
    }

    private void zoomInButton_Click(object sender, RoutedEventArgs e)
    {
      // The two ZoomDelta ratios are reciprocals: 11/9 is about 1.222 and 9/11 about 0.818, so one
      // click in followed by one click out multiplies the zoom by 1.
      RaiseZoom(new NavigationControlZoomEventArgs() { ZoomDelta = 11.0 / 9.0 });
    }

    private void zoomOutButton_Click(object sender, RoutedEventArgs e)
    {
      RaiseZoom(new NavigationControlZoomEventArgs() { ZoomDelta = 9.0 / 11.0 });
    }

    public event EventHandler<NavigationControlPanEventArgs> Pan;
    private void RaisePan(NavigationControlPanDirection direction)
    {
      // Copying the delegate into a local keeps a handler that unsubscribes between the null check
      // and the call from causing a null invocation.
      EventHandler<NavigationControlPanEventArgs> panEvent = Pan;
      if (panEvent != null)
      {
        panEvent(this, new NavigationControlPanEventArgs()
        {
          Direction = direction
        });
      }
    }

    public event EventHandler<NavigationControlZoomEventArgs> Zoom;
    /// <summary>
    /// Unlike RaisePan, this takes ready-built arguments, so each zoom click supplies its own
    /// ZoomDelta.
    /// </summary>
    private void RaiseZoom(NavigationControlZoomEventArgs e)
    {
      EventHandler<NavigationControlZoomEventArgs> zoomEvent = Zoom;
      if (zoomEvent != null)
      {
        zoomEvent(this, e);
      }
    }
  }
}
