/*
 * The licence window "Renew license": the key the user types and the status of the last try. The licence
 * actions that show it do the checking; Cancel closes it unanswered.
 */
using System.Windows;

namespace Depiction.UIElements.SoftwareShieldUIElements
{
    public partial class RenewActivationDlg : Window
    {
        public RenewActivationDlg()
        {
            InitializeComponent();
        }

        public string LicenseKey
        {
            get { return txtLicenseKey.Text.Trim(); }
        }
    }
}
