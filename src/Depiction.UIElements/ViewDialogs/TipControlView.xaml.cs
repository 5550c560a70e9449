/*
 * A tip on using the program, with the choice to see no more tips.
 */
using Depiction.UI.Core;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.ViewDialogs
{
    public partial class TipControlView : DepictionPanel
    {
        public TipControlView()
        {
            InitializeComponent();
            tipText.Text = string.Format("Open \"Add content\" to put elements on the map, \"Display content\" to choose what the map and its revealers show, and \"Interactions\" to see how elements affect each other. Right-click the map for more. {0} help explains each.", UIAccess.Product.ProductName);
        }
    }
}
