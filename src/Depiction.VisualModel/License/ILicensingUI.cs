/*
 * Declares the licensing UI hooks: purchase activation, trial activation and renewal launchers
 * that each return a bool, plus an owner-window notice.
 */
using System.Windows;
using Depiction.DomainModel.Service;

namespace Depiction.VisualModel.License
{
    public interface ILicensingUI
    {
        bool LaunchPurchaseActivationUI(ILicenseService licenseService);
        bool LaunchTrialActivationUI();
        bool LaunchRenewalUI(ILicenseService licenseService);
        void NotifyUser(Window owner, string message, string title);
    }
}
