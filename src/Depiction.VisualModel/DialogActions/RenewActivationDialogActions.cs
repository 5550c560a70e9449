using Depiction.DomainModel.Service;
using Depiction.UIElements.SoftwareShieldUIElements;

namespace Depiction.VisualModel.DialogActions
{
    /// <summary>
    /// The "Renew license" window of an expired licence works as the "Activate" window does: the new
    /// key typed goes to the licence service.
    /// </summary>
    public class RenewActivationDialogActions : ActivateDepictionDialogActions
    {
        public RenewActivationDialogActions(ILicenseService licenseService, RenewActivationDlg dialog)
            : base(licenseService, dialog, dialog.btnActivate, () => dialog.LicenseKey, dialog.txtStatus) {}
    }
}
