/*
 * Fills a shared quickstart data selector on the menu canvas and runs the command behind each
 * ticked item when the user accepts. The dialog is a static created by the first constructor call,
 * with its accept binding added once. Each later construction only replaces the item list and
 * re-focuses it. Accept is disabled while the list is null.
 */
using System.Linq;
using System.Windows.Input;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.WebService;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.Dialog;

namespace Depiction.VisualModel.DialogActions
{
	class QuickstartDataSelectorActions
	{
        /// <summary>
        /// Static and created once; every instance and both handlers share it.
        /// </summary>
        public static QuickstartDataSelector quickstartDataDialog;

		public QuickstartDataSelectorActions(QuickstartItem[] quickStartData)
		{
            if (quickstartDataDialog == null)
            {
                quickstartDataDialog = new QuickstartDataSelector();
                quickstartDataDialog.CommandBindings.Add(new CommandBinding(QuickstartDataSelector.acceptQuickstartDataCommand, acceptQuickstartData_Executed, acceptQuickstartData_CanExecute));
            }

            // A null input clears the list. Only in that case is the dialog centered and shown
            // here, so with data the list is filled without setting IsShown.
            quickstartDataDialog.QuickStartData = quickStartData != null ? 
                VisualAccess.GetQuickStartDataCommands(quickStartData) : null;

            if (!VisualAccess.MenuCanvas.Children.Contains(quickstartDataDialog))
            {
                VisualAccess.MenuCanvas.Children.Add(quickstartDataDialog);
            }

            if (quickStartData == null)
            {
                quickstartDataDialog.Center();
                quickstartDataDialog.IsShown = true;
            }

            quickstartDataDialog.DefaultResourceControl.Focus();
            quickstartDataDialog.Focus();
        }

        private static void acceptQuickstartData_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = quickstartDataDialog.QuickStartData != null;
        }

        private static void acceptQuickstartData_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (quickstartDataDialog.QuickStartData == null) return;

            // Each selected item's target command must be an AbstractBaseCommand, or the cast
            // throws. Commands run in list order.
            var selectedItems = quickstartDataDialog.QuickStartData.Where(t => t.IsSelected.Equals(true));

            foreach (var item in selectedItems)
            {
                var quickStartItem = (AbstractBaseCommand)item.Target.Command;
                quickStartItem.ExecuteCommand();
            }
            // Stop is raised on the dialog after all selected commands have run.
            ApplicationCommands.Stop.Execute(null, quickstartDataDialog);
        }
	}
}
