/*
 * The edition and version of the program as the menus show them.
 */
namespace Depiction.UI.Core
{
    public class VersionForUi
    {
        private static readonly VersionForUi instance = new VersionForUi();

        public static VersionForUi Instance
        {
            get { return instance; }
        }

        public bool IsTrialMode
        {
            get { return UIAccess.Product.IsTrialProduct; }
        }
    }
}
