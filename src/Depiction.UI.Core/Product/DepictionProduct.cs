/*
 * The main edition of the program.
 */
namespace Depiction.UI.Core.Product
{
    /// <summary>
    /// Fills every abstract member of BaseProduct and keeps its defaults: no zip password, not a
    /// trial, and a licence that is not renewable. DebugProduct derives from it and overrides only
    /// the product name.
    /// </summary>
    public class DepictionProduct : BaseProduct
    {
        public override string ProductName { get { return "Depiction"; } }
        public override string ProcessName { get { return "Depiction"; } }
        public override string CompanyName { get { return "Depiction"; } }
        public override string StoryName { get { return "depiction"; } }
        public override string DirectoryNameForCompany { get { return "Depiction"; } }
        /// <summary>
        /// Includes the dot, as BaseProduct requires. A search pattern such as
        /// SampleFile.FindSamples builds, "*" plus this, gives "*.dpn".
        /// </summary>
        public override string FileExtension { get { return ".dpn"; } }
        public override string LicenseFileDirectory { get { return "Depiction"; } }
        public override string LicenseFileName { get { return "Depiction.lic"; } }
        public override string UiConfigXamlUri { get { return "/Depiction.Resources;component/Resources/DepictionUiConfig.xaml"; } }
    }
}
