/*
 * The running feeds and live-report readers, each with buttons to refresh or stop it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Depiction.UI.Core;
using Depiction.UI.Core.Interface;

namespace Depiction.UIElements.CustomControls
{
    public partial class ActiveFeedsProgressDialog : UserControl
    {
        /// <summary>
        /// The handler receives the feed or live-report reader whose row's button was clicked.
        /// </summary>
        public delegate void RefreshActiveFeedHandler(IDataRequestViewInternal feed);

        public event RefreshActiveFeedHandler RefreshActiveFeed;
        public event RefreshActiveFeedHandler CancelActiveFeed;

        public ActiveFeedsProgressDialog()
        {
            InitializeComponent();
            // Merges the active feeds and the live reports into one list. CollectionContainer
            // passes along the change notifications of a source collection that raises them, so
            // rows appear and vanish as those two collections change.
            feeds.ItemsSource = new CompositeCollection
                                    {
                                        new CollectionContainer { Collection = UIAccess.ExistingActiveFeeds },
                                        new CollectionContainer { Collection = UIAccess.ExistingLiveReports }
                                    };
        }

        /// <summary>
        /// The button's DataContext is the row's item. If it is not an IDataRequestViewInternal, or
        /// nothing listens, the click does nothing.
        /// </summary>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            var feed = ((FrameworkElement)sender).DataContext as IDataRequestViewInternal;
            if (feed != null && RefreshActiveFeed != null) RefreshActiveFeed(feed);
        }

        /// <summary>
        /// Works the same way as Refresh_Click, but raises CancelActiveFeed so the listener can
        /// stop that feed.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            var feed = ((FrameworkElement)sender).DataContext as IDataRequestViewInternal;
            if (feed != null && CancelActiveFeed != null) CancelActiveFeed(feed);
        }
    }
}
