/*
 * Offers the quickstart data sources that serve the depiction's area; the checked ones are
 * fetched.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.Dialog
{
    public partial class QuickstartDataSelector : DepictionPanel
    {
        public static readonly RoutedUICommand acceptQuickstartDataCommand = new RoutedUICommand("Get data", "AcceptQuickstartData", typeof(QuickstartDataSelector));

        public QuickstartDataSelector()
        {
            InitializeComponent();
        }

        public List<Selector<ElementViewModel>> QuickStartData
        {
            // The cast assumes ItemsSource was set through this setter; null gives null, and a
            // source of any other type makes it throw InvalidCastException.
            get { return (List<Selector<ElementViewModel>>)DefaultResourceControl.ItemsSource; }
            set { DefaultResourceControl.ItemsSource = value; }
        }
    }
}
