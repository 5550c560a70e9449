/*
 * The map navigation widget: pan, zoom and centre buttons, the choice of the map background (tile
 * source), and the position under the mouse.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Depiction.UI.Core.Entity;

namespace Depiction.UIElements.CustomControls
{
    public partial class NavigationControl : UserControl
    {
        /// <summary>
        /// Each button raises one event with no parameters; the host does the panning and zooming.
        /// </summary>
        public event Action TranslateLeft;
        public event Action TranslateRight;
        public event Action TranslateUp;
        public event Action TranslateDown;
        public event Action Zoom;
        public event Action UnZoom;
        public event Action Center;
        public event SelectionChangedEventHandler TilingSourceChanged;

        public NavigationControl()
        {
            InitializeComponent();
        }

        public MouseTracker MouseTracker
        {
            // Stored as the location display's data context; the getter returns null if that
            // context holds something else.
            get { return location.DataContext as MouseTracker; }
            set { location.DataContext = value; }
        }

        /// <summary>
        /// Display name of each tile source, to its key.
        /// </summary>
        public Dictionary<string, string> TilingSources
        {
            // Maps each display name to its tile source key; the cast assumes the item source was
            // set through this property.
            get { return (Dictionary<string, string>)tilingSources.ItemsSource; }
            set { tilingSources.ItemsSource = value; }
        }

        public string SelectedTilingSource
        {
            // Null when nothing is selected or the selected value is not a string.
            get { return tilingSources.SelectedValue as string; }
            // When the selection actually changes, setting it also raises TilingSourceChanged
            // through the selection handler.
            set { tilingSources.SelectedValue = value; }
        }

        private static void Raise(Action action)
        {
            // An event with no subscribers is skipped instead of throwing.
            if (action != null) action();
        }

        private void Left_Click(object sender, RoutedEventArgs e) { Raise(TranslateLeft); }
        private void Right_Click(object sender, RoutedEventArgs e) { Raise(TranslateRight); }
        private void Up_Click(object sender, RoutedEventArgs e) { Raise(TranslateUp); }
        private void Down_Click(object sender, RoutedEventArgs e) { Raise(TranslateDown); }
        private void Zoom_Click(object sender, RoutedEventArgs e) { Raise(Zoom); }
        private void UnZoom_Click(object sender, RoutedEventArgs e) { Raise(UnZoom); }
        private void Center_Click(object sender, RoutedEventArgs e) { Raise(Center); }

        private void TilingSources_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Passes on the picker's own event arguments, with this control as the sender.
            if (TilingSourceChanged != null) TilingSourceChanged(this, e);
        }
    }
}
