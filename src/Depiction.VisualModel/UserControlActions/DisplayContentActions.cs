/*
 * Connects a DisplayContent control to the element provider and to the element and revealer
 * commands. The constructor subscribes to the control's grouping, new-revealer and
 * revealer-selection events, gives it the provider's revealer and element collections, and binds
 * two routed commands on it. Picking a revealer in the selection list stores it in
 * SelectedRevealer, which also sets UIAccess.CurrentRevealer. It then asks every element view
 * model to re-read ActOnRevealer and refreshes the revealer grid. UpdateDisplayContentAfterLoad
 * and SetupDisplayContent make the provider rebuild its collections and hand them to the control
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.Core;
using Depiction.UIElements.CustomControls;
using Depiction.UI.Core;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.CommandAccess;
using Depiction.UIElements.Dialog;
using Depiction.VisualModel.Command.ElementCommand;
using Depiction.VisualModel.Command.RevealerCommand;
using Depiction.VisualModel.Providers;

namespace Depiction.VisualModel.UserControlActions
{
    public class DisplayContentActions
    {
        #region Constructor

        public DisplayContentActions(DisplayContent control)
        {
            displayContent = control;
            displayContent.GroupRegion += displayContent_GroupRegion;
            displayContent.GroupRevealer += displayContent_GroupRevealer;
            displayContent.NewRevealerChecked += displayContent_NewRevealerChecked;
            displayContent.RevealerSelectionGrid.SelectionChanged += RevealerSelectionGrid_SelectionChanged;
            // The control gets whatever collections the provider holds at construction;
            // SetupDisplayContent and UpdateDisplayContentAfterLoad assign them again after the
            // provider rebuilds them.
            displayContent.RevealersInDepiction = DepictionElementProvider.Instance.RevealersInDepiction;
            displayContent.ElementsInDepiction = DepictionElementProvider.Instance.ElementsInDepiction;
            BindCommands();
        }

        public void UpdateDisplayContentAfterLoad()
        {
            // The order matters: the provider rebuilds first, the control is then given
            // ElementsInDepiction as that call leaves it, and the selected count is recomputed
            // last against that collection.
            DepictionElementProvider.Instance.SetElementCollections();
            displayContent.ElementsInDepiction = DepictionElementProvider.Instance.ElementsInDepiction;
            displayContent.RegionDataGrid.UpdateSelectedCount();
        }

        private void BindCommands()
        {
            // The bindings sit on the control itself, so the two commands are handled when raised
            // from the control or from elements inside it.
            CommandBindingCollection commandBindings = displayContent.CommandBindings;
            var otherDeleteCommandBinding = new CommandBinding(DepictionRoutedCommands.OtherDeleteRevealerCommand);
            otherDeleteCommandBinding.Executed += otherDelete_Executed;
            commandBindings.Add(otherDeleteCommandBinding);

            var editElementsCommandBinding = new CommandBinding(DepictionRoutedCommands.EditElementsCommand);
            editElementsCommandBinding.Executed += editElements_Executed;
            commandBindings.Add(editElementsCommandBinding);
        }

        #endregion

        #region Event Handlers

        private void editElements_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var elements = GetSelectedElements();
            // With nothing marked for the current modality, the user is told so and no properties
            // command is created.
            if (elements.Count == 0)
            {
                CommonData.depictionAccessInternalHandle.NotificationService.SendNotificationDialog(
                    "Please select at least one element to act on.");
                return;
            }
            var command = new ShowElementPropertiesCommand(elements);
            command.ExecuteCommand();
        }

        /// <summary>
        /// Acts only when the command came from a Button whose DataContext is a RevealerViewModel;
        /// any other source is ignored.
        /// </summary>
        private static void otherDelete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var button = e.OriginalSource as Button;
            if (button != null)
            {
                var revealerViewModel = button.DataContext as RevealerViewModel;
                if (revealerViewModel != null)
                {
                    var command = new DeleteRevealerCommand(revealerViewModel.Revealer, true);
                                                      
                    command.ExecuteCommand();
                }
            }
        }

        /// <summary>
        /// The sender is cast to ListBox, so this handler expects to be attached only to list
        /// boxes.
        /// </summary>
        private void RevealerSelectionGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (((ListBox) sender).SelectedItem is RevealerViewModel)
            {
                SelectedRevealer = ((RevealerViewModel) ((ListBox) sender).SelectedItem).Revealer;
                // Every element is told ActOnRevealer changed, because that flag is read against
                // the newly selected revealer.
                foreach (ElementViewModel element in DepictionElementProvider.Instance.ElementsInDepiction)
                {
                    element.NotifyPropertyChanged("ActOnRevealer");
                }
                displayContent.RevealerDataGrid.UpdateCheckBoxVisuals();
                displayContent.RevealerDataGrid.UpdateSelectedCount();
            }
            else
            {
                // With no revealer selected, for example when the selection is cleared, the first
                // revealer is selected if any exist. Setting SelectedIndex raises SelectionChanged
                // again, and that call takes the branch above.
                if (sender.Equals(displayContent.RevealerSelectionGrid))
                {
                    if (displayContent.RevealerSelectionGrid.Items.Count != 0)
                    {
                        displayContent.RevealerSelectionGrid.SelectedIndex = 0;
                    }
                }
            }
        }

        public IRevealer SelectedRevealer
        {
            get { return selectedRevealer; }
            // The setter keeps the field and UIAccess.CurrentRevealer equal; the getter reads only
            // the field.
            set { UIAccess.CurrentRevealer = selectedRevealer = value; }
        }

        public void SetupDisplayContent()
        {
            DepictionElementProvider.Instance.SetRevealerCollection();
            displayContent.RevealersInDepiction = DepictionElementProvider.Instance.RevealersInDepiction;
        }

        private void displayContent_NewRevealerChecked(object sender, EventArgs e)
        {
            ShowInNewRevealer(null);
        }

        /// <summary>
        /// Called with null from the new-revealer event. The command's ReturnableResult is cast
        /// directly to IRevealer, so a result of another type throws, and a null result leaves
        /// SelectedRevealer null.
        /// </summary>
        private void ShowInNewRevealer(IEnumerable<IElement> elements)
        {
            var command = new CreateRevealerCommand(elements);
            var result = command.ExecuteCommand();

            SelectedRevealer = (IRevealer) result.ReturnableResult;
            displayContent.SelectRevealer(SelectedRevealer, true);
        }

        private void displayContent_GroupRevealer(object sender, ListByMode mode)
        {
            CommonDataGrid dataGrid = displayContent.RevealerDataGrid;

            // Each ListByMode value maps to one sort on the revealer grid; a value outside the
            // three cases throws ArgumentOutOfRangeException.
            switch (mode)
            {
                case ListByMode.All:
                    dataGrid.SortAll();
                    break;
                case ListByMode.Tags:
                    dataGrid.SortTags();
                    break;
                case ListByMode.Types:
                    dataGrid.SortTypes();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void displayContent_GroupRegion(object sender, ListByMode mode)
        {
            CommonDataGrid dataGrid = displayContent.RegionDataGrid;

            // Same mapping as the revealer grouping, applied to the region grid.
            switch (mode)
            {
                case ListByMode.All:
                    dataGrid.SortAll();
                    break;
                case ListByMode.Tags:
                    dataGrid.SortTags();
                    break;
                case ListByMode.Types:
                    dataGrid.SortTypes();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        #endregion

        #region Private Method

        /// <summary>
        /// Reads ActOnBackdrop or ActOnRevealer depending on the control's modality, and only a
        /// value of true counts. For example, in Revealer modality, items with true, null and false
        /// give a list of one element. Any other modality adds nothing, and each item is cast to
        /// ElementViewModel.
        /// </summary>
        private List<IElement> GetSelectedElements()
        {
            var element = new List<IElement>();

            foreach (ElementViewModel item in displayContent.ElementsInDepiction)
            {
                bool? actOn;

                switch (displayContent.CurrentModality)
                {
                    case DisplayContentModality.Backdrop:
                        actOn = item.ActOnBackdrop;
                        if (actOn == true)
                            element.Add(item.Element);
                        break;
                    case DisplayContentModality.Revealer:
                        actOn = item.ActOnRevealer;
                        if (actOn == true)
                            element.Add(item.Element);
                        break;
                }
            }
            return element;
        }

        #endregion

        #region Mumber Data

        /// <summary>
        /// Set once in the constructor; every handler works through this control.
        /// </summary>
        private readonly DisplayContent displayContent;
        private IRevealer selectedRevealer;

        #endregion
    }
}
