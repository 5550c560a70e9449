/*
 * Connects a ManageContent control to the element provider and to the element commands. The
 * constructor fills the control's registered and unregistered lists from
 * DepictionElementProvider.Instance, binds its two count properties to that provider, and attaches
 * the routed command bindings and the grouping handlers. Every command handler reads the current
 * selection through GetSelectedElements, which takes the ActOn rows of whichever list is on
 * display, and hands them to a command object that runs at once. SetManageContentElements repeats
 * the list and count setup so the control can be pointed at the provider's current collections
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.UI.Core;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.CustomControls;
using Depiction.VisualModel.Command;
using Depiction.VisualModel.Command.ElementCommand;
using Depiction.VisualModel.Command.GroupFilterCommands;
using Depiction.VisualModel.Command.ImageCommand;
using Depiction.VisualModel.Providers;
using Depiction.Core;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;
using Depiction.VisualModel.Properties;

namespace Depiction.VisualModel.UserControlActions
{
    public class ManageContentActions
    {
        private readonly ManageContent manageContent;
        /// <summary>
        /// Both count bindings are kept in fields and rebuilt by SetManageContentElements; setting
        /// a new binding on the same dependency property replaces the earlier one.
        /// </summary>
        private Binding regElementCountBinding;
        private Binding unregElementCountBinding;

        public ManageContentActions(ManageContent manageContent)
        {
            this.manageContent = manageContent;
            manageContent.RegisteredContent = DepictionElementProvider.Instance.ElementsInDepiction;
            manageContent.UnregisteredContent = DepictionElementProvider.Instance.UnregisteredElementsInDepiction;
            // Double-clicking a row opens the property dialog for that one element, whatever the
            // ActOn flags of the other rows are.
            manageContent.ElementDoubleClick += new ManageContent.DoubleClick(manageContent_ElementDoubleClick);
            regElementCountBinding = new Binding("RegisteredElementCount") { Source = DepictionElementProvider.Instance };
            BindingOperations.SetBinding(manageContent, ManageContent.RegisteredElementCountProperty, regElementCountBinding);
            unregElementCountBinding = new Binding("UnRegisteredElementCount") { Source = DepictionElementProvider.Instance };
            BindingOperations.SetBinding(manageContent, ManageContent.UnRegisteredElementCountProperty, unregElementCountBinding);
            manageContent.GroupRegistered += manageContent_GroupRegistered;
            manageContent.GroupUnregistered += manageContent_GroupUnregistered;
            BindCommands();
        }

        /// <summary>
        /// Reassigns both lists and rebuilds both count bindings exactly as the constructor does;
        /// event handlers and command bindings are not attached again, so repeated calls add no
        /// duplicate handlers.
        /// </summary>
        public void SetManageContentElements()
        {
            manageContent.RegisteredContent = DepictionElementProvider.Instance.ElementsInDepiction;
            manageContent.UnregisteredContent = DepictionElementProvider.Instance.UnregisteredElementsInDepiction;
            regElementCountBinding = new Binding("RegisteredElementCount") { Source = DepictionElementProvider.Instance };
            BindingOperations.SetBinding(manageContent, ManageContent.RegisteredElementCountProperty, regElementCountBinding);
            unregElementCountBinding = new Binding("UnRegisteredElementCount") { Source = DepictionElementProvider.Instance };
            BindingOperations.SetBinding(manageContent, ManageContent.UnRegisteredElementCountProperty, unregElementCountBinding);
        }

        /// <summary>
        /// Registers six routed commands on the control's own CommandBindings. Delete, edit and
        /// geo-align share manageContent_CanExecute and are enabled for any non-empty selection.
        /// Email and export also require trial mode to be off. Centering requires exactly one
        /// selected element that has a Position property.
        /// </summary>
        private void BindCommands()
        {
            var bindings = manageContent.CommandBindings;

            var sendToEmailBinding = new CommandBinding(ManageContent.SendToEmailCommand);
            sendToEmailBinding.CanExecute += sendToEmail_CanExecute;
            sendToEmailBinding.Executed += sendToEmail_Executed;
            bindings.Add(sendToEmailBinding);

            var exportToKmzBinding = new CommandBinding(ManageContent.ExportCommand);
            exportToKmzBinding.CanExecute += export_CanExecute;
            exportToKmzBinding.Executed += export_Executed;
            bindings.Add(exportToKmzBinding);

            var deleteSelectedBinding = new CommandBinding(ManageContent.DeleteSelectedCommand);
            deleteSelectedBinding.CanExecute += manageContent_CanExecute;
            deleteSelectedBinding.Executed += manageContent_DeleteClick;
            bindings.Add(deleteSelectedBinding);

            var editSelectedBinding = new CommandBinding(ManageContent.EditSelectedCommand);
            editSelectedBinding.CanExecute += manageContent_CanExecute;
            editSelectedBinding.Executed += manageContent_EditClick;
            bindings.Add(editSelectedBinding);

            var geoAlignSelectedBinding = new CommandBinding(ManageContent.GeoAlignSelectedCommand);
            geoAlignSelectedBinding.CanExecute += manageContent_CanExecute;
            // Geo-align is enabled for any non-empty selection, but btnRegister_Click acts only
            // when exactly one element is selected and otherwise shows a notification.
            geoAlignSelectedBinding.Executed += btnRegister_Click;
            bindings.Add(geoAlignSelectedBinding);

            var centerOnElementBinding = new CommandBinding(ManageContent.CenterOnSelectedCommand);
            centerOnElementBinding.CanExecute += centerOnElement_CanExecute;
            centerOnElementBinding.Executed += btnCenterOnElement_Click;
            bindings.Add(centerOnElementBinding);
        }

        /// <summary>
        /// Reads index 0 without a count check, relying on centerOnElement_CanExecute to enable the
        /// command only for one selected element with a Position. The property value is cast to
        /// LatitudeLongitude and the world canvas jumps to it.
        /// </summary>
        private void btnCenterOnElement_Click(object sender, ExecutedRoutedEventArgs e)
        {
            var element = GetSelectedElements()[0] as BaseElement;
            if (element != null)
            {
                var position = element.GetProperty("Position");
                if (position != null)
                {
                    var command =
                        new JumpWorldCanvasToLocationCommand((LatitudeLongitude)position.Value);
                    command.ExecuteCommand();
                }
            }
        }

        /// <summary>
        /// Enables centering only when the selection is one BaseElement that has a Position
        /// property; two selected elements, or one element without a position, leave the command
        /// disabled.
        /// </summary>
        private void centerOnElement_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var selectedElements = GetSelectedElements().Count;
            if (selectedElements == 1)
            {
                var element = GetSelectedElements()[0] as BaseElement;
                if (element != null)
                {
                    var position = element.GetProperty("Position");
                    if (position != null)
                    {
                        e.CanExecute = true;
                        return;
                    }
                }
            }
            e.CanExecute = false;
        }

        private void manageContent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = GetSelectedElements().Count > 0;
        }

        private void export_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedElements = GetSelectedElements();
            var command = new ExportToGmlCommand(selectedElements, VisualAccess.DepictionWindow);
            command.ExecuteCommand();
        }

        /// <summary>
        /// Runs on every command requery, so besides enabling the command it rewrites the tooltip
        /// of the Button that raised it to reflect trial mode; e.Source is expected to be that
        /// Button.
        /// </summary>
        private void sendToEmail_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            const string tooltip = "Send selected elements to an email account";
            var source = (Button) e.Source;
            source.ToolTip = ToolTipHelper.ToolTipDependentOnTrialMode(tooltip, IsNotTrialMode);
            e.CanExecute = IsNotTrialMode && GetSelectedElements().Count > 0;
        }

        private void sendToEmail_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var selectedElements = GetSelectedElements();
            var command = new ShowSendToEmailDialogCommand(selectedElements);
            command.ExecuteCommand();
        }

        private void export_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            const string tooltip = "Export selected elements to a GML file";
            var source = (Button)e.Source;
            source.ToolTip = ToolTipHelper.ToolTipDependentOnTrialMode(tooltip, IsNotTrialMode);
            e.CanExecute = IsNotTrialMode && GetSelectedElements().Count > 0;
        }

        /// <summary>
        /// Reads the domain trial flag on every access instead of caching it, so a change in trial
        /// mode shows up at the next requery.
        /// </summary>
        private static bool IsNotTrialMode
        {
            get
            {
                return !DomainModel.DomainAccess.IsTrialMode;
            }
        }

        /// <summary>
        /// Re-sorts the registered grid by the grouping mode chosen in the control; a ListByMode
        /// other than All, Tags or Types throws ArgumentOutOfRangeException.
        /// </summary>
        private static void manageContent_GroupRegistered(Object sender, ListByMode mode)
        {
            var manageContent = (ManageContent)sender;
            CommonDataGrid dataGrid = manageContent.RegisteredDataGrid;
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

        /// <summary>
        /// Same as manageContent_GroupRegistered, but for the unregistered grid.
        /// </summary>
        private static void manageContent_GroupUnregistered(Object sender, ListByMode mode)
        {
            var manageContent = (ManageContent) sender;
            CommonDataGrid dataGrid = manageContent.UnregisteredDataGrid;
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

        /// <summary>
        /// Builds a new list on each call from the list on display, keeping elements whose ActOn is
        /// true; a null ActOn counts as not selected. Returns null when the display mode is neither
        /// Registered nor UnRegistered, and an empty list when the content is not a sequence of
        /// ElementViewModel. For example, three rows with ActOn true, false and null yield one
        /// element.
        /// </summary>
        private System.Collections.Generic.List<IElement> GetSelectedElements()
        {
            var selectedElements = new System.Collections.Generic.List<IElement>();

            object selectedContent;
            if (manageContent.CurrentDisplayMode.Equals(ManageContent.DisplayMode.Registered))
                selectedContent = manageContent.RegisteredContent;
            else if (manageContent.CurrentDisplayMode.Equals(ManageContent.DisplayMode.UnRegistered))
                selectedContent = manageContent.UnregisteredContent;
            else
                return null;

            if (selectedContent is System.Collections.Generic.IEnumerable<ElementViewModel>)
            {
                var selectedElementVm =
                    selectedContent as System.Collections.Generic.IEnumerable<ElementViewModel>;
                foreach (ElementViewModel elementVm in selectedElementVm)
                {
                    if (elementVm.ActOn ?? false)
                        selectedElements.Add(elementVm.Element);
                }
            }
            return selectedElements;
        }

        /// <summary>
        /// Static because it uses only the clicked view model; a null view model, or one without an
        /// element, is ignored.
        /// </summary>
        static void manageContent_ElementDoubleClick(ElementViewModel elementViewModel)
        {
            if (elementViewModel == null)
                return;

            IElement selectedElement = elementViewModel.Element;
            if (selectedElement == null)
                return;
            var command = new ShowElementPropertiesCommand(
                new System.Collections.Generic.List<IElement> { selectedElement });
            command.ExecuteCommand();
        }

        /// <summary>
        /// With exactly one element selected, an element without ImageMetaData is geolocated by
        /// GeolocateElementCommand, which needs it cast to IElementInternal, and an element with
        /// image metadata goes through RegisterImageCommand. Any other count shows a notification
        /// asking for a single element.
        /// </summary>
        void btnRegister_Click(object sender, RoutedEventArgs e)
        {
            var elementsToAlign = GetSelectedElements();
            if (elementsToAlign.Count == 1)
            {
                if (elementsToAlign[0].ImageMetaData == null)
                {
                    new GeolocateElementCommand((IElementInternal)elementsToAlign[0]).ExecuteCommand();
                }
                else
                    new RegisterImageCommand(elementsToAlign[0]).ExecuteCommand();
            }
            else
                CommonData.depictionAccessInternalHandle.NotificationService.SendNotificationDialog(
                    "Please select only one element for registration.");
        }

        void manageContent_EditClick(Object sender, EventArgs e)
        {
            var selectedElements = GetSelectedElements();
            var command = new ShowElementPropertiesCommand(selectedElements);
            command.ExecuteCommand();
        }

        /// <summary>
        /// Passes the selection as an array to DeleteElementsCommand; the command is enabled only
        /// for a non-empty selection.
        /// </summary>
        void manageContent_DeleteClick(Object sender, EventArgs e)
        {
            var selectedElements = GetSelectedElements();
            var command = new DeleteElementsCommand(selectedElements.ToArray());
            command.ExecuteCommand();
        }
    }
}
