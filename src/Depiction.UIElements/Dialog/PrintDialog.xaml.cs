/*
 * Chooses what to print: the map, or the whole window with its menus.
 */
using System.Windows.Input;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.Dialog
{
    public partial class PrintDialog : DepictionPanel
    {
        public static readonly RoutedUICommand DoPrintCommand = new RoutedUICommand("Print", "DoPrint", typeof(PrintDialog));

        public PrintDialog()
        {
            InitializeComponent();
        }

        public bool IncludeMenus
        {
            get { return withMenus.IsChecked == true; }
        }
    }
}
