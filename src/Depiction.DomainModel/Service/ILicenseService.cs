/*
 * What the licence check (LicensingManager) asks of the licence engine. The engine is
 * SoftwareShield, which can't be had: stubs/SoftwareShield holds LicenseService and
 * TrialLicenseService, which always refuse.
 */
using System;

namespace Depiction.DomainModel.Service
{
    public enum DepictionLicenseState
    {
        LicenseStateNone,
        LicenseStateError,
        LicenseStateUnactivated,
        LicenseStateExpired,
        LicenseStateActivated,
        FullMode
    }

    public interface ILicenseService
    {
        bool HasValidLicenseFile { get; }
        DepictionLicenseState LicenseState { get; }
        string ErrorMessage { get; }
        bool IsTrialMode { get; }
        bool IsExpired { get; }
        DateTime ExpirationDate { get; }
        bool IsDeactivated { get; }
        void DeactivateLicense();
        /// <summary>Activates (or renews) the licence with a key the user typed; false, with ErrorMessage set, when refused.</summary>
        bool ActivateLicense(string licenseKey);
    }

    /// <summary>The trial key the user entered and the activation code it gave.</summary>
    public class TrialLicenseResult
    {
        public bool Valid { get; set; }
        public string LicenseKey { get; set; }
        public string ActivationCode { get; set; }
    }
}
