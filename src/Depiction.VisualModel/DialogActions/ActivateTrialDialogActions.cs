using System;
using System.Windows;
using Depiction.DomainModel.Service;
using Depiction.UIElements.SoftwareShieldUIElements;

namespace Depiction.VisualModel.DialogActions
{
    /// <summary>
    /// Asks for the key of a trial in the "Activate" window; the key is valid when the trial
    /// licence service activates it.
    /// </summary>
    public class ActivateTrialDialogActions : IDisposable
    {
        private readonly ActivateDepictionWindow window = new ActivateDepictionWindow { Title = "Activate trial" };
        private TrialLicenseResult result = new TrialLicenseResult();

        public ActivateTrialDialogActions()
        {
            window.btnActivate.Click += Activate_Click;
        }

        private void Activate_Click(object sender, RoutedEventArgs e)
        {
            var key = window.LicenseKey;
            if (TrialLicenseService.ActivateTrial(key))
            {
                result = new TrialLicenseResult { Valid = true, LicenseKey = key, ActivationCode = key };
                window.DialogResult = true;
            }
            else
                window.txtStatus.Text = "The trial key was not accepted.";
        }

        public TrialLicenseResult GetTrialKeyFromUser()
        {
            window.ShowDialog();
            return result;
        }

        public void Dispose()
        {
            window.Close();
        }
    }
}
