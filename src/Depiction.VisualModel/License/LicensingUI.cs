/*
 * Concrete ILicensingUI that shows the activation, trial and renewal dialogs and a modal message
 * box. Purchase activation returns the dialog's own result; trial activation also stores the
 * activation code and sends a usage metric; renewal judges success by whether the license is still
 * expired once its dialog closes.
 */
using System.Windows;
using Depiction.API;
using Depiction.Core.Service;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interaction;
using Depiction.DomainModel.Service;
using Depiction.DomainModel.UnifiedDepictionWebService;
using Depiction.DomainModel.WebService;
using Depiction.UI.Core;
using Depiction.UIElements.SoftwareShieldUIElements;
using Depiction.VisualModel.DialogActions;
using System;

namespace Depiction.VisualModel.License
{
	public class LicensingUI : ILicensingUI
	{
		public bool LaunchPurchaseActivationUI(ILicenseService licenseService)
		{
			var activateWindow = new ActivateDepictionWindow();
			var dialogActions = new ActivateDepictionDialogActions(licenseService, activateWindow);
			return dialogActions.ShowDialog();
		}

		public bool LaunchTrialActivationUI()
		{
            TrialLicenseResult key;
        // The trial dialog is disposed before the returned key is used.
        using (var dialogActions = new ActivateTrialDialogActions())
        {
            key = dialogActions.GetTrialKeyFromUser();
        }

			if (key.Valid)
			{
                // On a valid key the trial is activated and its activation code is stored in
                // VisualAccess, where the trial check in LicensingManager looks for it.
                TrialLicenseService.ActivateTrial(key.LicenseKey);
                var activationCode = key.ActivationCode;
			    VisualAccess.ActivationCode = activationCode;

				DomainModel.DomainAccess.LogKey = activationCode;
				// The code becomes the log key before the TrialCompleted metric, which carries the
				// OS version and platform.
				WebServiceFacade.LogUsageMetric(MetricType.TrialCompleted, Environment.OSVersion.VersionString + " - " + Environment.OSVersion.Platform);

				return true;
			}

			return false;
		}

		public bool LaunchRenewalUI(ILicenseService licenseService)
        {
			var renewActivationDlg = new RenewActivationDlg();
            var dialogActions = new RenewActivationDialogActions(licenseService, renewActivationDlg);
			renewActivationDlg.ShowDialog();

			// The dialog's own result is ignored; any license that is no longer expired counts as
			// renewed.
			return licenseService.IsExpired ? false : true;
        }

		public void NotifyUser(Window owner, string message, string title)
		{
			// No owner window is required; the box is modal and shown in the taskbar.
			DepictionMessageBox.ShowInTaskBarModal(owner, message, title, MessageBoxButton.OK, MessageBoxImage.None, MessageBoxResult.OK);
		}
	}
}
