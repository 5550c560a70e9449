/*
 * The add-content panel: where new content comes from (the mouse, an address, a file, live
 * reports, quickstart data, a web service), the element type or data sources to add, and the
 * source's own settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.CustomControls
{
    public partial class AddContent : DepictionPanel
    {
        /// <summary>
        /// One command for the panel's Add action. Its availability is requeried when the element
        /// selection changes.
        /// </summary>
        public static readonly RoutedUICommand AddContentCommand = new RoutedUICommand("Add", "AddContent", typeof(AddContent));

        /// <summary>
        /// Default false. Turning trial mode on disables the live-reports button and turning it off
        /// enables it again; the other sources are unaffected.
        /// </summary>
        public static readonly DependencyProperty IsTrialModeProperty =
            DependencyProperty.Register("IsTrialMode", typeof(bool), typeof(AddContent), new PropertyMetadata(false, (d, e) => ((AddContent)d).liveReportsButton.IsEnabled = !(bool)e.NewValue));

        private Modality selectedModality = Modality.None;
        private IList<Selector<ElementViewModel>> elements;

        public event EventHandler ModalityChanged;

        public AddContent()
        {
            InitializeComponent();
            DataContext = this;
        }

        public Visibility CheckBoxVisibility
        {
            // Only the quickstart source shows the check boxes. This getter is read by bindings
            // and raises no change notification of its own.
            get { return selectedModality == Modality.QuickStart ? Visibility.Visible : Visibility.Collapsed; }
        }

        public Modality SelectedModality
        {
            get { return selectedModality; }
            // Setting the modality from code also swaps the visible config panel, but it does not
            // raise ModalityChanged; only a checked radio button does that.
            set { selectedModality = value; ShowConfigPanel(); }
        }

        public IList<Selector<ElementViewModel>> ElementList
        {
            get { return elements; }
            // Also becomes the list's ItemsSource, so the list shows exactly this collection.
            set { elements = value; elementList.ItemsSource = value; }
        }

        public ElementViewModel SelectedElement
        {
            get
            {
                var selector = elementList.SelectedItem as Selector<ElementViewModel>;
                return selector == null ? null : selector.Target;
            }
            // Only null has an effect, and it clears the selection; any other value is ignored, so
            // a selection is made through SelectedIndex or SelectFirstElement.
            set
            {
                if (value == null) elementList.SelectedItem = null;
            }
        }

        public int SelectedIndex
        {
            get { return elementList.SelectedIndex; }
            set { elementList.SelectedIndex = value; }
        }

        public System.Collections.IEnumerable EmailAccountList
        {
            get { return ConfigPanelLiveReports.EmailAccountList; }
            set { ConfigPanelLiveReports.EmailAccountList = value; }
        }

        public void SelectFirstElement()
        {
            // With an empty list nothing is selected and SelectedElement stays null.
            if (elementList.Items.Count > 0) elementList.SelectedIndex = 0;
        }

        private void Modality_Checked(object sender, RoutedEventArgs e)
        {
            // The sender's Tag must be the exact name of a Modality member, such as "Address"; any
            // other string makes Enum.Parse throw.
            SelectedModality = (Modality)Enum.Parse(typeof(Modality), (string)((FrameworkElement)sender).Tag);
            // Raised after the config panel has been switched, so a listener already sees the new
            // panel.
            if (ModalityChanged != null) ModalityChanged(this, EventArgs.Empty);
            // Rebuilds the list's item containers so that values such as CheckBoxVisibility, which
            // raise no notification, are read again.
            elementList.Items.Refresh();
        }

        private void ShowConfigPanel()
        {
            // Mouse and MultipleMouse share one panel. None and QuickStart show none of these five
            // panels.
            ConfigPanelMouse.Visibility = Show(selectedModality == Modality.Mouse || selectedModality == Modality.MultipleMouse);
            ConfigPanelAddress.Visibility = Show(selectedModality == Modality.Address);
            ConfigPanelFile.Visibility = Show(selectedModality == Modality.File);
            ConfigPanelLiveReports.Visibility = Show(selectedModality == Modality.LiveReports);
            ConfigPanelWebService.Visibility = Show(selectedModality == Modality.WebService);
        }

        private static Visibility Show(bool shown)
        {
            return shown ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ElementList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Makes WPF ask again whether commands such as AddContentCommand can run, now that the
            // selected element has changed.
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
