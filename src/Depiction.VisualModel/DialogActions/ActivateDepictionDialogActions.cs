using System;
using System.Windows;
using System.Windows.Controls;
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
        private readonly Window window;
        private readonly Func<string> licenseKey;
        private readonly TextBlock status;

        public ActivateDepictionDialogActions(ILicenseService licenseService, ActivateDepictionWindow window)
            : this(licenseService, window, window.btnActivate, () => window.LicenseKey, window.txtStatus) {}

        protected ActivateDepictionDialogActions(ILicenseService licenseService, Window window, Button activate, Func<string> licenseKey, TextBlock status)
        {
            this.licenseService = licenseService;
            this.window = window;
            this.licenseKey = licenseKey;
            this.status = status;
            activate.Click += Activate_Click;
        }

        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            if (licenseService.ActivateLicense(licenseKey()))
                window.DialogResult = true;
            else
                status.Text = licenseService.ErrorMessage;
        }

        public bool ShowDialog()
        {
            return window.ShowDialog() == true;
        }
    }
}
