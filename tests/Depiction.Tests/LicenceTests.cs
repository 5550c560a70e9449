using Depiction.DomainModel.Service;
using Xunit;

namespace Depiction.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// LicensingManager.CheckLicense stops the program on LicenseStateError and on an unactivated trial;
        /// the licence engine's stand-in gives both, whatever licence file it is handed.
        /// </summary>
        [Fact]
        public void TheLicenceEngineRefusesEveryLicenceAndTrial()
        {
            using (var folder = new TestFolder())
            {
                var licenseFile = System.IO.Path.Combine(folder.Root, "depiction.lic");
                System.IO.File.WriteAllText(licenseFile, "any content");
                ILicenseService service = new LicenseService(licenseFile);

                Assert.Equal(DepictionLicenseState.LicenseStateError, service.LicenseState);
                Assert.Contains("refused", service.ErrorMessage);
                Assert.False(service.HasValidLicenseFile);
                Assert.False(TrialLicenseService.ActivateTrial("key"));
                Assert.False(TrialLicenseService.IsTrialActivated("code"));
            }
        }
    }
}
