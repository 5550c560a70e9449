/*
 * Add-content source "address": where to place the element, geocoded when it is added.
 */
using System.Windows;
using System.Windows.Controls;

namespace Depiction.UIElements.Dialog
{
    public partial class AddContentAddress : UserControl
    {
        public AddContentAddress()
        {
            InitializeComponent();
        }

        public string Location
        {
            get { return locationBox.Text; }
            set { locationBox.Text = value; }
        }

        /// <summary>
        /// The warning's visibility is the flag itself: true shows it and false collapses it.
        /// </summary>
        public bool LocationInvalid
        {
            get { return invalidText.Visibility == Visibility.Visible; }
            set { invalidText.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        public bool MoveToLocation
        {
            // Unchecked and indeterminate both count as false.
            get { return moveToLocation.IsChecked == true; }
        }
    }
}
