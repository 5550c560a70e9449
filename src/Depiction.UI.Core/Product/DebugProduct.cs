/*
 * The main edition as built for the developers; it shows the publish-to-web button.
 */
namespace Depiction.UI.Core.Product
{
    public class DebugProduct : DepictionProduct
    {
        public override string ProductName { get { return "Depiction Debug"; } }
    }
}
