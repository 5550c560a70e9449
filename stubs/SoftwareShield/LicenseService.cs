/*
 * Stand-in for the SoftwareShield licence engine, which is not rebuilt. It always refuses: there is
 * no licence, the state is an error with its message, and no trial activates. Nothing here makes
 * or accepts a key.
 */
using System;

namespace Depiction.DomainModel.Service
{
    public class LicenseService : ILicenseService
    {
        public LicenseService(string licenseFileName)
        {
            ErrorMessage = string.Format("The licence service refused the licence \"{0}\": no licence engine is installed.", licenseFileName);
        }

        public bool HasValidLicenseFile { get { return false; } }
        public DepictionLicenseState LicenseState { get { return DepictionLicenseState.LicenseStateError; } }
        public string ErrorMessage { get; private set; }
        public bool IsTrialMode { get { return false; } }
        public bool IsExpired { get { return true; } }
        public DateTime ExpirationDate { get { return DateTime.MinValue; } }
        public bool IsDeactivated { get { return false; } }

        public void DeactivateLicense() { }

        public bool ActivateLicense(string licenseKey)
        {
            return false;
        }
    }

    public static class TrialLicenseService
    {
        public static bool IsTrialActivated(string activationCode)
        {
            return false;
        }

        public static bool ActivateTrial(string licenseKey)
        {
            return false;
        }
    }
}
