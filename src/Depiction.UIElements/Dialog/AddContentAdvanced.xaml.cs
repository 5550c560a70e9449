/*
 * Add-content source "web service": a WMS or WFS server, its layers and, for a map server, the
 * layer's image formats and styles, which the panel's actions read from the server on request.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Depiction.UIElements.Dialog
{
    public partial class AddContentAdvanced : UserControl
    {
        /// <summary>
        /// Raised so the host can query the server; the LayerNames, MapFormats and MapStyles
        /// setters take the results.
        /// </summary>
        public event EventHandler GetLayers;
        public event EventHandler GetFormats;
        public event EventHandler GetMapStyles;

        public AddContentAdvanced()
        {
            InitializeComponent();
        }

        public ServerType ServerType
        {
            // Anything other than the WFS option being checked means WMS.
            get { return wfsButton.IsChecked == true ? ServerType.WFS : ServerType.WMS; }
        }

        public string WebUrl
        {
            get { return urlBox.Text; }
        }

        public string SelectedLayer { get { return layers.SelectedItem as string; } }
        public string SelectedFormat { get { return formats.SelectedItem as string; } }

        public bool IsNotLoading
        {
            // Because IsEnabled is inherited, this also reads false when a parent is disabled.
            get { return IsEnabled; }
            set { IsEnabled = value; }
        }

        public bool IsUrlInvalid
        {
            get { return invalidText.Visibility == Visibility.Visible; }
            set { invalidText.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public IEnumerable<string> LayerNames
        {
            get { return (IEnumerable<string>)layers.ItemsSource; }
            set { layers.ItemsSource = value; }
        }

        public IEnumerable<string> MapFormats
        {
            get { return (IEnumerable<string>)formats.ItemsSource; }
            // The first format is preselected; an empty list leaves no selection.
            set { formats.ItemsSource = value; formats.SelectedIndex = 0; }
        }

        public IEnumerable<string> MapStyles
        {
            get { return (IEnumerable<string>)styles.ItemsSource; }
            set { styles.ItemsSource = value; styles.SelectedIndex = 0; }
        }

        private void GetLayers_Click(object sender, RoutedEventArgs e)
        {
            // The warning is shown before the layers are requested and stays visible until a
            // handler sets IsUrlInvalid back to false.
            IsUrlInvalid = true;
            if (GetLayers != null) GetLayers(this, EventArgs.Empty);
        }

        private void Layers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Formats and styles are fetched only for a map server, so a WFS layer choice or a
            // cleared selection requests nothing.
            if (SelectedLayer == null || ServerType != ServerType.WMS) return;
            // Formats are requested before styles.
            if (GetFormats != null) GetFormats(this, EventArgs.Empty);
            if (GetMapStyles != null) GetMapStyles(this, EventArgs.Empty);
        }
    }
}
