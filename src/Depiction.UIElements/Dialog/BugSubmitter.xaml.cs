/*
 * Asks the user to send a report of an error: what they were doing and how to reach them.
 */
using System.Windows;

namespace Depiction.UIElements.Dialog
{
    public partial class BugSubmitter : Window
    {
        public BugSubmitter()
        {
            InitializeComponent();
        }

        public string ErrorMessage
        {
            get { return errorText.Text; }
            set { errorText.Text = value; }
        }
    }
}
