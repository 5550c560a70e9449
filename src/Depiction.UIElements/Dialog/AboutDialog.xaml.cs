/*
 * The product, its edition and version.
 */
using Depiction.API.ValueObject;
using Depiction.UI.Core;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.Dialog
{
    public partial class AboutDialog : DepictionPanel
    {
        public AboutDialog()
        {
            InitializeComponent();
            productText.Text = UIAccess.Product.ProductName;
            // The version text is built with the trial flag, so it can differ between the trial
            // and full editions, and is prefixed with "Version ".
            versionText.Text = "Version " + VersionInfo.FullVersion(UIAccess.Product.IsTrialProduct);
            companyText.Text = UIAccess.Product.CompanyName;
        }
    }
}
