/*
 * Base of the program's panels and dialogs that float on the main window's canvases: IsShown
 * shows or hides one (raising Showing and Closed), and it can be centred on its canvas, brought
 * to the front or put back where its canvas places it. The Stop command closes it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Depiction.UIElements.Extensions
{
    public class DepictionPanel : UserControl
    {
        public static readonly DependencyProperty IsShownProperty =
            DependencyProperty.Register("IsShown", typeof(bool?), typeof(DepictionPanel), new PropertyMetadata(false, IsShownChanged));

        public event EventHandler Showing;
        public event EventHandler Closed;

        public DepictionPanel()
        {
            Visibility = Visibility.Collapsed;
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Stop, (s, e) => IsShown = false));
        }

        public bool? IsShown
        {
            get { return (bool?)GetValue(IsShownProperty); }
            set { SetValue(IsShownProperty, value); }
        }

        private static void IsShownChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (DepictionPanel)d;
            var shown = (bool?)e.NewValue == true;
            panel.Visibility = shown ? Visibility.Visible : Visibility.Collapsed;
            var handler = shown ? panel.Showing : panel.Closed;
            if (handler != null) handler(panel, EventArgs.Empty);
        }

        /// <summary>
        /// Closes the panel; the close buttons of the XAML call it.
        /// </summary>
        protected void Close_Click(object sender, RoutedEventArgs e)
        {
            IsShown = false;
        }

        private Size ParentSize
        {
            get
            {
                var parent = Parent as FrameworkElement;
                if (parent == null) return new Size(0, 0);
                return new Size(parent.ActualWidth, parent.ActualHeight);
            }
        }

        private Size OwnSize
        {
            get
            {
                if (ActualWidth > 0) return new Size(ActualWidth, ActualHeight);
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                return DesiredSize;
            }
        }

        public void Center()
        {
            var parent = ParentSize;
            var own = OwnSize;
            Canvas.SetLeft(this, Math.Max(0, (parent.Width - own.Width) / 2));
            Canvas.SetTop(this, Math.Max(0, (parent.Height - own.Height) / 2));
        }

        public void CenterWidthAndGivenTop(double top)
        {
            Canvas.SetLeft(this, Math.Max(0, (ParentSize.Width - OwnSize.Width) / 2));
            Canvas.SetTop(this, top);
        }

        /// <summary>
        /// Drops any move made to the panel, so it stands where its canvas places it.
        /// </summary>
        public void ResetTransform()
        {
            RenderTransform = Transform.Identity;
        }

        public void BringToFront()
        {
            var parent = Parent as Panel;
            if (parent == null) return;
            var top = parent.Children.OfType<UIElement>().Where(c => c != this).Select(Panel.GetZIndex).DefaultIfEmpty(0).Max();
            Panel.SetZIndex(this, top + 1);
        }

        /// <summary>
        /// Draws the user's eye to a panel that is already open by flashing it.
        /// </summary>
        public void DoShowStoryBoard()
        {
            var flash = new System.Windows.Media.Animation.DoubleAnimation(0.3, 1, new Duration(TimeSpan.FromMilliseconds(400)));
            BeginAnimation(OpacityProperty, flash);
        }
    }
}
