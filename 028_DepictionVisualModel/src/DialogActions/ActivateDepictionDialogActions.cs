using System.Windows;
using Depiction.DomainModel.Service;
using Depiction.UIElements.SoftwareShieldUIElements;

namespace Depiction.VisualModel.DialogActions
{
    /// <summary>
    /// The "Activate" window of a purchased licence: the key typed goes to the licence service; the
    /// window closes when it is accepted and shows the service's answer when not.
    /// </summary>
    public class ActivateDepictionDialogActions
    {
        private readonly ILicenseService licenseService;
        private readonly ActivateDepictionWindow window;

        public ActivateDepictionDialogActions(ILicenseService licenseService, ActivateDepictionWindow window)
        {
            this.licenseService = licenseService;
            this.window = window;
            window.btnActivate.Click += Activate_Click;
        }

        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            if (licenseService.ActivateLicense(window.LicenseKey))
                window.DialogResult = true;
            else
                window.txtStatus.Text = licenseService.ErrorMessage;
        }

        public bool ShowDialog()
        {
            return window.ShowDialog() == true;
        }
    }
}
