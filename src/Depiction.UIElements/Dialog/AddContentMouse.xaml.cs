/*
 * Add-content source "mouse": place the element by clicking the map, once or several times.
 */
using System.Windows.Controls;

namespace Depiction.UIElements.Dialog
{
    public partial class AddContentMouse : UserControl
    {
        public AddContentMouse()
        {
            InitializeComponent();
        }

        public bool PlaceMultiple
        {
            get { return placeMultiple.IsChecked == true; }
        }
    }
}
