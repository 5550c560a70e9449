/*
 * The interactions editor: the interactions of the depiction and the library, the one selected
 * open for editing; any change to it marks it dirty until the changes are applied.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using Depiction.UI.Core.ViewInterface;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.CustomControls
{
    public partial class InteractionsControl : DepictionPanel, IInteractions
    {
        /// <summary>
        /// These are the routed commands for the editor's buttons; the requery calls below make
        /// their can-execute state be checked again after a selection change or an edit.
        /// </summary>
        public static readonly RoutedUICommand ApplyChangesCommand = new RoutedUICommand("Apply changes", "ApplyChanges", typeof(InteractionsControl));
        public static readonly RoutedUICommand ImportInteractionCommand = new RoutedUICommand("Import", "ImportInteraction", typeof(InteractionsControl));
        public static readonly RoutedUICommand ExportInteractionCommand = new RoutedUICommand("Export", "ExportInteraction", typeof(InteractionsControl));

        /// <summary>
        /// Backing store for Elements; the same list is the cause picker's item source.
        /// </summary>
        private IList<ElementViewModel> elements;
        /// <summary>
        /// The interaction whose events Edited listens to. Watch(false) must run before this
        /// changes, or edits to the old interaction would mark the new one dirty.
        /// </summary>
        private InteractionViewModel watched;

        public InteractionsControl()
        {
            InitializeComponent();
        }

        public IList<ElementViewModel> Elements
        {
            get { return elements; }
            set { elements = value; causePicker.ItemsSource = value; }
        }

        public ObservableCollection<InteractionViewModel> Interactions
        {
            get { return (ObservableCollection<InteractionViewModel>)interactionList.ItemsSource; }
            set { interactionList.ItemsSource = value; }
        }

        public InteractionViewModel SelectedInteraction
        {
            get { return interactionList.SelectedItem as InteractionViewModel; }
            set { interactionList.SelectedItem = value; }
        }

        /// <summary>
        /// Holds a copy of the selected interaction as it was before any edits.
        /// </summary>
        public InteractionViewModel UnmodifiedModel { get; set; }

        public void DecrementSelectedIndex()
        {
            // Stops at the first item, so the index never drops to -1, which would mean no
            // selection.
            if (interactionList.SelectedIndex > 0) interactionList.SelectedIndex--;
        }

        private void InteractionList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Unhooks from the previous interaction before switching, then hooks the new one.
            Watch(false);
            watched = SelectedInteraction;
            // The clone is taken only when the interaction is clean, so reselecting one with
            // unapplied edits keeps the earlier copy rather than one that holds the edits.
            if (watched != null && !watched.IsDirty) UnmodifiedModel = watched.Clone();
            Watch(true);
            // Makes the commands check again whether they can run for the new selection.
            CommandManager.InvalidateRequerySuggested();
        }

        private void Watch(bool on)
        {
            // With nothing selected there are no events to hook or unhook.
            if (watched == null) return;
            if (on) watched.PropertyChanged += Edited; else watched.PropertyChanged -= Edited;
            // Changes to any affected element also count as edits of the interaction.
            foreach (var affected in watched.AffectedElements)
                if (on) affected.PropertyChanged += Edited; else affected.PropertyChanged -= Edited;
        }

        private void Edited(object sender, PropertyChangedEventArgs e)
        {
            // Its own IsDirty change is skipped, so marking the interaction dirty is not itself
            // counted as an edit.
            if (e.PropertyName == "IsDirty" || watched == null) return;
            watched.IsDirty = true;
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
