using System.Windows;
using Depiction.DomainModel.Service;
using Depiction.UIElements.SoftwareShieldUIElements;

namespace Depiction.VisualModel.DialogActions
{
    /// <summary>
    /// The "Renew license" window of an expired licence: the new key typed goes to the licence
    /// service; the window closes when it is accepted and shows the service's answer when not.
    /// </summary>
    public class RenewActivationDialogActions
    {
        private readonly ILicenseService licenseService;
        private readonly RenewActivationDlg dialog;

        public RenewActivationDialogActions(ILicenseService licenseService, RenewActivationDlg dialog)
        {
            this.licenseService = licenseService;
            this.dialog = dialog;
            dialog.btnActivate.Click += Renew_Click;
        }

        private void Renew_Click(object sender, RoutedEventArgs e)
        {
            if (licenseService.ActivateLicense(dialog.LicenseKey))
                dialog.DialogResult = true;
            else
                dialog.txtStatus.Text = licenseService.ErrorMessage;
        }
    }
}
