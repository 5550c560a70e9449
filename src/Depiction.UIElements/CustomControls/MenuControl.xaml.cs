/*
 * The main menu bar: each button opens one of the main window's panels.
 */
using System.Windows.Controls;

namespace Depiction.UIElements.CustomControls
{
    public partial class MenuControl : UserControl
    {
        public MenuControl()
        {
            InitializeComponent();
        }
    }
}
