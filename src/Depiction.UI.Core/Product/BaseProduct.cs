/*
 * Descriptor of one edition of the program: the names it shows, the folders and files it uses, the
 * extension of its story files and its licence settings.
 */
namespace Depiction.UI.Core.Product
{
    public abstract class BaseProduct
    {
        public abstract string ProductName { get; }
        public abstract string ProcessName { get; }
        public abstract string CompanyName { get; }
        /// <summary>
        /// What this product calls a saved story, as shown to the user.
        /// </summary>
        public abstract string StoryName { get; }
        /// <summary>
        /// The folder under application data, temp and common files that holds this product's files.
        /// </summary>
        public abstract string DirectoryNameForCompany { get; }
        /// <summary>
        /// Extension of story files, with its dot.
        /// </summary>
        public abstract string FileExtension { get; }
        /// <summary>
        /// Password of the zips this product writes; none when empty.
        /// </summary>
        public virtual string FilePassword { get { return string.Empty; } }
        public abstract string LicenseFileDirectory { get; }
        public abstract string LicenseFileName { get; }
        public abstract string UiConfigXamlUri { get; }
        public virtual bool IsTrialProduct { get { return false; } }
        public virtual bool RenewableLicense { get { return false; } }
    }
}
