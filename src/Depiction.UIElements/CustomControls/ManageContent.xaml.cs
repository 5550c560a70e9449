/*
 * The manage-content panel: the elements of the depiction, those on the map (registered) and those
 * without a place yet (unregistered), with the commands for the checked ones.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.CustomControls
{
    public partial class ManageContent : DepictionPanel
    {
        /// <summary>
        /// Which tab is showing, as CurrentDisplayMode reports it.
        /// </summary>
        public enum DisplayMode
        {
            Registered,
            UnRegistered
        }

        /// <summary>
        /// Signature of ElementDoubleClick, which passes on the element double-clicked in either
        /// grid.
        /// </summary>
        public delegate void DoubleClick(ElementViewModel element);

        /// <summary>
        /// Commands for the checked elements; none of them is handled here, and switching tabs
        /// makes them check again whether they can run.
        /// </summary>
        public static readonly RoutedUICommand SendToEmailCommand = new RoutedUICommand("Send to email", "SendToEmail", typeof(ManageContent));
        public static readonly RoutedUICommand ExportCommand = new RoutedUICommand("Export", "Export", typeof(ManageContent));
        public static readonly RoutedUICommand DeleteSelectedCommand = new RoutedUICommand("Delete", "DeleteSelected", typeof(ManageContent));
        public static readonly RoutedUICommand EditSelectedCommand = new RoutedUICommand("Edit properties", "EditSelected", typeof(ManageContent));
        public static readonly RoutedUICommand GeoAlignSelectedCommand = new RoutedUICommand("Geo-align", "GeoAlignSelected", typeof(ManageContent));
        public static readonly RoutedUICommand CenterOnSelectedCommand = new RoutedUICommand("Center on", "CenterOnSelected", typeof(ManageContent));

        /// <summary>
        /// Any change to either count rewrites both tab headers; for example, a registered count of
        /// 12 makes the first header read "On the map (12)".
        /// </summary>
        public static readonly DependencyProperty RegisteredElementCountProperty =
            DependencyProperty.Register("RegisteredElementCount", typeof(int), typeof(ManageContent), new PropertyMetadata(0, (d, e) => ((ManageContent)d).UpdateHeaders()));
        public static readonly DependencyProperty UnRegisteredElementCountProperty =
            DependencyProperty.Register("UnRegisteredElementCount", typeof(int), typeof(ManageContent), new PropertyMetadata(0, (d, e) => ((ManageContent)d).UpdateHeaders()));

        public event DoubleClick ElementDoubleClick;
        /// <summary>
        /// Raised with the grouping picked in the matching tab's selector.
        /// </summary>
        public event ListByModeHandler GroupRegistered;
        public event ListByModeHandler GroupUnregistered;

        public ManageContent()
        {
            InitializeComponent();
            // Both group selectors offer every ListByMode value: All, Tags and Types.
            groupRegistered.ItemsSource = Enum.GetValues(typeof(ListByMode));
            groupUnregistered.ItemsSource = Enum.GetValues(typeof(ListByMode));
            // Both grids forward double-clicks through one handler, which passes on only the
            // element.
            RegisteredDataGrid.ItemDoubleClick += OnDoubleClick;
            UnregisteredDataGrid.ItemDoubleClick += OnDoubleClick;
            // Writes the headers with zero counts at start, because the change callbacks run only
            // when a count moves away from its default of 0.
            UpdateHeaders();
        }

        public IEnumerable RegisteredContent
        {
            get { return RegisteredDataGrid.ItemsSource; }
            set { RegisteredDataGrid.ItemsSource = value; }
        }

        public IEnumerable UnregisteredContent
        {
            get { return UnregisteredDataGrid.ItemsSource; }
            set { UnregisteredDataGrid.ItemsSource = value; }
        }

        public DisplayMode CurrentDisplayMode
        {
            // Any tab other than the unregistered one, including no tab at all, counts as
            // Registered.
            get { return tabs.SelectedItem == unregisteredTab ? DisplayMode.UnRegistered : DisplayMode.Registered; }
        }

        private void UpdateHeaders()
        {
            // Reads the counts through GetValue, so the method works both from the constructor and
            // from the change callbacks.
            registeredTab.Header = string.Format("On the map ({0})", GetValue(RegisteredElementCountProperty));
            unregisteredTab.Header = string.Format("Not placed ({0})", GetValue(UnRegisteredElementCountProperty));
        }

        private void OnDoubleClick(ElementViewModel element)
        {
            // With no subscriber, the double-click is dropped.
            if (ElementDoubleClick != null) ElementDoubleClick(element);
        }

        private void Tabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // CurrentDisplayMode has changed, so the commands check again whether they can run.
            CommandManager.InvalidateRequerySuggested();
        }

        private void GroupRegistered_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Marked handled so that the selector's SelectionChanged does not bubble on to any
            // enclosing selector's handler.
            if (GroupRegistered != null) GroupRegistered(this, (ListByMode)groupRegistered.SelectedItem);
            e.Handled = true;
        }

        private void GroupUnregistered_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Same as the registered selector, but for the unregistered tab's grouping.
            if (GroupUnregistered != null) GroupUnregistered(this, (ListByMode)groupUnregistered.SelectedItem);
            e.Handled = true;
        }
    }
}
