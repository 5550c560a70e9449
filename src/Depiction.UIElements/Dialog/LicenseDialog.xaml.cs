/*
 * The licence of this copy, with the commands to renew it or move it off this computer.
 */
using System.Windows;
using Depiction.UI.Core;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.Dialog
{
    public partial class LicenseDialog : DepictionPanel
    {
        public LicenseDialog()
        {
            InitializeComponent();
            licenseText.Text = string.Format("This copy of {0} is licensed to this computer. Deactivate it here before activating it on another computer.", UIAccess.Product.ProductName);
            renewButton.Visibility = UIAccess.Product.RenewableLicense ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
