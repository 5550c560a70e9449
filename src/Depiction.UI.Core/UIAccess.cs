/*
 * Static access to the user-interface side of the program: the descriptor of the product that is
 * running (names, folders, file extension), which the start-up hands in, the map's layers, the
 * revealer the user works on, the running data requests and the way to ask the user a question.
 */
using System.Collections.Generic;
using Depiction.API.ValueObject;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.Product;

namespace Depiction.UI.Core
{
    public static class UIAccess
    {
        private static BaseProduct product = new DepictionProduct();
        private static readonly ThreadSafeObservableCollection<IDataRequestViewInternal> existingActiveFeeds = new ThreadSafeObservableCollection<IDataRequestViewInternal>();
        private static readonly ThreadSafeObservableCollection<IDataRequestViewInternal> existingDataRequests = new ThreadSafeObservableCollection<IDataRequestViewInternal>();
        private static readonly ThreadSafeObservableCollection<IDataRequestViewInternal> existingLiveReports = new ThreadSafeObservableCollection<IDataRequestViewInternal>();
        private static readonly List<string> imageFileTypes = new List<string> { ".jpg", ".jpeg", ".png", ".bmp", ".gif", ".tif", ".tiff" };

        /// <summary>
        /// The product that is running. The start-up sets it before anything reads it.
        /// </summary>
        public static BaseProduct Product
        {
            get { return product; }
            set { product = value; }
        }

        public static IConfirmer DefaultConfirmer { get; set; }

        /// <summary>
        /// The map's backdrop layer and its revealers.
        /// </summary>
        public static IElementDisplayer PrimaryDisplayer { get; set; }
        public static ThreadSafeObservableCollection<IRevealer> RevealerCollection { get; set; }

        /// <summary>
        /// The revealer picked in the display-content panel.
        /// </summary>
        public static IRevealer CurrentRevealer { get; set; }

        /// <summary>
        /// Feeds that refresh as the view moves, one-off data requests and live e-mail report readers.
        /// </summary>
        public static ThreadSafeObservableCollection<IDataRequestViewInternal> ExistingActiveFeeds { get { return existingActiveFeeds; } }
        public static ThreadSafeObservableCollection<IDataRequestViewInternal> ExistingDataRequests { get { return existingDataRequests; } }
        public static ThreadSafeObservableCollection<IDataRequestViewInternal> ExistingLiveReports { get { return existingLiveReports; } }

        /// <summary>
        /// Extensions (lower case, with the dot) of the files read as images.
        /// </summary>
        public static IList<string> ImageFileTypes { get { return imageFileTypes; } }
    }
}
