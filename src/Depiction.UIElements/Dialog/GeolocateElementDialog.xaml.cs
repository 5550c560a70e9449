/*
 * Gives an element without a place one: from a typed address, or by clicking the map.
 */
using System.Windows.Input;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.Dialog
{
    public partial class GeolocateElementDialog : DepictionPanel
    {
        public static readonly RoutedUICommand GeolocateFromTextCommand = new RoutedUICommand("Go", "GeolocateFromText", typeof(GeolocateElementDialog));
        public static readonly RoutedUICommand GeolocateWithMouseCommand = new RoutedUICommand("Place with the mouse", "GeolocateWithMouse", typeof(GeolocateElementDialog));

        public GeolocateElementDialog()
        {
            InitializeComponent();
        }
    }
}
