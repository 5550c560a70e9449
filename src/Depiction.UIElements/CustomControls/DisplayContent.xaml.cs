/*
 * The display-content panel: which elements the backdrop shows, the revealers of the depiction,
 * and which elements the selected revealer shows.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.CustomControls
{
    public partial class DisplayContent : DepictionPanel
    {
        /// <summary>
        /// Kept in its own field because both element grids are given this same collection.
        /// </summary>
        private IEnumerable elementsInDepiction;

        public event ListByModeHandler GroupRegion;
        public event ListByModeHandler GroupRevealer;
        public event EventHandler NewRevealerChecked;

        public DisplayContent()
        {
            InitializeComponent();
            // Both group pickers list every ListByMode value, in declaration order.
            groupRegion.ItemsSource = Enum.GetValues(typeof(ListByMode));
            groupRevealer.ItemsSource = Enum.GetValues(typeof(ListByMode));
        }

        public IEnumerable RevealersInDepiction
        {
            get { return RevealerSelectionGrid.ItemsSource; }
            set { RevealerSelectionGrid.ItemsSource = value; }
        }

        public IEnumerable ElementsInDepiction
        {
            get { return elementsInDepiction; }
            set
            {
                elementsInDepiction = value;
                // The backdrop grid and the revealer grid show the same collection; what each
                // one's check boxes mean comes from its own CheckedPath.
                RegionDataGrid.ItemsSource = value;
                RevealerDataGrid.ItemsSource = value;
            }
        }

        public DisplayContentModality CurrentModality
        {
            // Any tab other than the revealer tab counts as the backdrop.
            get { return tabs.SelectedItem == revealerTab ? DisplayContentModality.Revealer : DisplayContentModality.Backdrop; }
        }

        /// <summary>
        /// Selects the revealer in the list, and with showRevealerTab also brings its tab forward.
        /// </summary>
        public void SelectRevealer(IRevealer revealer, bool showRevealerTab)
        {
            // The tab is switched before the null check, so it comes forward even when there is no
            // revealer list yet.
            if (showRevealerTab) tabs.SelectedItem = revealerTab;
            if (RevealersInDepiction == null) return;
            // Matches by Equals on the wrapped revealer. With no match the selection becomes null,
            // which clears the selection.
            RevealerSelectionGrid.SelectedItem = RevealersInDepiction.OfType<RevealerViewModel>().FirstOrDefault(r => Equals(r.Revealer, revealer));
        }

        private void NewRevealer_Click(object sender, RoutedEventArgs e)
        {
            if (NewRevealerChecked != null) NewRevealerChecked(this, EventArgs.Empty);
        }

        private void GroupRegion_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (GroupRegion != null) GroupRegion(this, (ListByMode)groupRegion.SelectedItem);
            // Marked handled so the combo box's SelectionChanged does not bubble on to enclosing
            // selectors such as the tab control.
            e.Handled = true;
        }

        private void GroupRevealer_Changed(object sender, SelectionChangedEventArgs e)
        {
            if (GroupRevealer != null) GroupRevealer(this, (ListByMode)groupRevealer.SelectedItem);
            e.Handled = true;
        }
    }
}
