/*
 * Shows the progress of a long job (loading or saving a story), with a button to cancel it.
 */
using System.Windows;

namespace Depiction.UIElements.Dialog
{
    public partial class DepictionBusyWindow : Window
    {
        public DepictionBusyWindow()
        {
            InitializeComponent();
        }

        public string Caption
        {
            get { return captionText.Text; }
            set { captionText.Text = value; }
        }
    }
}
