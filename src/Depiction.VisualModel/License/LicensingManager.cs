/*
 * Decides whether the application may run by reading the license state from an ILicenseService and
 * routing to a trial or a purchased path. CheckLicense creates the service lazily from a license
 * file under the machine-wide common application data folder, handles missing and erroneous
 * licenses itself, then defers to CheckTrialModeLicense or CheckPurchasedLicense. Every prompt and
 * message goes through ILicensingUI, which can be injected together with the service. A false
 * result from any path means the license check failed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Service;
using Depiction.DomainModel.Interaction;
using Depiction.DomainModel.Service;
using Depiction.DomainModel.UnifiedDepictionWebService;
using Depiction.DomainModel.WebService;
using Depiction.UI.Core;
using Depiction.UIElements.SoftwareShieldUIElements;
using Depiction.VisualModel.DialogActions;

namespace Depiction.VisualModel.License
{
	public class LicensingManager
	{
		/// <summary>
		/// Null unless injected or created by CheckLicense; HasValidLicenseFile, RenewLicense and
		/// DeactivateLicense read it directly, so one of those two must happen first.
		/// </summary>
		private ILicenseService licenseService;
		private readonly string licenseFilename;
		private ILicensingUI licensingUI;

		public bool HasValidLicenseFile
		{
			get
			{
				return licenseService.HasValidLicenseFile;
			}
		}

		public ILicenseService LicenseService
		{
			get
			{
				return licenseService;
			}
		}

		public LicensingManager()
		{
            // The file lives at common application data, then the product's license directory,
            // then its file name, so it is shared by every user of the machine.
            var licensepath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), UIAccess.Product.LicenseFileDirectory);
            licenseFilename = Path.Combine(licensepath, UIAccess.Product.LicenseFileName);
			// The default UI shows real dialogs; the injecting constructor replaces it.
			licensingUI = new LicensingUI();
		}

		/// <summary>
		/// Constructor that allows for injection of LicensingUI and LicenseService.
		/// </summary>
		public LicensingManager(ILicensingUI licensingUI, ILicenseService licenseService) : this()
		{
			// Because this() runs first, licenseFilename is still computed, though it is only used
			// when no service was injected.
			this.licensingUI = licensingUI;
			this.licenseService = licenseService;
		}

		/// <summary>
		/// Have Software Shield perform a license check.
		/// </summary>
		/// <returns></returns>
		public bool CheckLicense()
		{
            try
            {
                // Created lazily so an injected service is kept.
                if (licenseService == null)
                    licenseService = new LicenseService(licenseFilename);

                // None and Error end the check here; every other state goes to the trial or
                // purchased branch.
                switch (licenseService.LicenseState)
                {
                    case DepictionLicenseState.LicenseStateNone:
                        var message = string.Format("You must have a valid license to run {0}. Please contact {1}. Shutting down.", UIAccess.Product.ProductName, UIAccess.Product.CompanyName);
                        licensingUI.NotifyUser(null, message, "Missing license file");
                        return false;
                    case DepictionLicenseState.LicenseStateError:
                        message = string.Format("{0} could not run because:\n\n{1} ", UIAccess.Product.ProductName, licenseService.ErrorMessage);

                        licensingUI.NotifyUser(null, message, "Invalid License");
                        return false;
                    default:
                        // The trial flag, not the state, picks the branch for all remaining
                        // states.
                        if (licenseService.IsTrialMode)
                            return CheckTrialModeLicense();
                        else
                            return CheckPurchasedLicense();
                }
            }
            catch (Exception exc)
            {
                // Any exception from creating or querying the service is shown to the user and the
                // method falls through to false.
                licensingUI.NotifyUser(null, exc.MessageFromExceptionAndInnerException(), "Depiction start error");
            }
		    return false;
		}

        /// <summary>
        /// After a successful activation or renewal dialog the method calls itself to re-read the
        /// state; for example Unactivated, activation succeeds, state becomes Activated, result
        /// true.
        /// </summary>
        private bool CheckPurchasedLicense()
        {
            switch (licenseService.LicenseState)
            {
                case DepictionLicenseState.LicenseStateUnactivated:
#pragma warning disable 168
                    if (licensingUI.LaunchPurchaseActivationUI(licenseService))
                        return CheckPurchasedLicense();
                    else
                    {
                        CommonData.depictionAccessInternalHandle.NotificationService.WriteToLog("Purchased License Unactivated");
                        return false;
                    }
                case DepictionLicenseState.LicenseStateExpired:
                    // Renewal is offered only when the product allows renewable licenses;
                    // otherwise an expired license ends the check.
                    if (UIAccess.Product.RenewableLicense && licensingUI.LaunchRenewalUI(licenseService))
                        return CheckPurchasedLicense();
                    else
                    {
                        CommonData.depictionAccessInternalHandle.NotificationService.WriteToLog("Purchased License Expired");
                        return false;
                    }
                case DepictionLicenseState.LicenseStateActivated:
                // Both activated and full mode let the application run.
                case DepictionLicenseState.FullMode:
                    {
                        return true;
                    }
                default:
                    // Any other state is logged and refused.
                    CommonData.depictionAccessInternalHandle.NotificationService.WriteToLog("License Check unsuccessful: Unexpected value for LicenseState ");
                    return false;
            }
        }

#pragma warning restore 168

		/// <summary>
		/// Turns on usage logging, makes sure the trial is activated, prompting if needed, then
		/// either reports expiry and refuses or shows the remaining period and records a Started
		/// metric.
		/// </summary>
		private bool CheckTrialModeLicense()
		{
            DomainModel.DomainAccess.LogUse = true;

            // The nested conditions mean the activation form appears only when the stored
            // activation code is not already activated, and false is returned only when that form
            // does not succeed.
            if (!TrialLicenseService.IsTrialActivated(VisualAccess.ActivationCode)) if (!licensingUI.LaunchTrialActivationUI()) 
            {
            CommonData.depictionAccessInternalHandle.NotificationService.WriteToLog(
                "CheckTrialModeLicense returns false; user canceled activation form");
                return false;
            } 

            string message;

            // Expiry is checked even right after a fresh activation.
            if (licenseService.IsExpired)
            {
                message =
                    string.Format(
                        "Your Depiction {0} Trial period has expired\n\nIf you wish to continue using Depiction, please purchase a copy at http://www.store.example/purchase.",
                        VersionInfo.AppVersion);

                licensingUI.NotifyUser(null, message, string.Format( "Your Depiction {0} Trial Has Expired", VersionInfo.AppVersion));
                return false;
            }
            else
            {
                // The expiration date is shown in the full date and short time pattern "f".
                message =
                    string.Format(
                        "Welcome to Depiction {0} Trial.\n\nYour Depiction {0} Trial will work until {1}.\n\nTo purchase Depiction, please go to http://www.store.example/purchase.", VersionInfo.AppVersion,
                        licenseService.ExpirationDate.ToString("f"));

                licensingUI.NotifyUser(null, message, string.Format( "Your Depiction {0} Trial", VersionInfo.AppVersion));

                // The activation code becomes the log key before the Started metric is sent.
                DomainModel.DomainAccess.LogKey = VisualAccess.ActivationCode;
				WebServiceFacade.LogUsageMetric(MetricType.Started, string.Empty);

                return true;
            }
		}

        public void RenewLicense()
        {
            // The dialog's result is discarded; callers learn the outcome from LicenseService
            // afterwards.
            licensingUI.LaunchRenewalUI(licenseService);
        }

        /// <summary>
        ///	Deactivates the license.
        /// </summary>
        /// <returns>Returns true if the license is deactivated afterwards</returns>
        public bool DeactivateLicense()
        {
            licenseService.DeactivateLicense();

            // Success is read back from the service rather than assumed from the call.
            return licenseService.IsDeactivated;
        }
	}
}
