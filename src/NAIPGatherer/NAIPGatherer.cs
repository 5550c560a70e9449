using System;
using System.AddIn;
using System.Collections.Generic;

using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.API.Interface;
using Depiction.ElementGatherer.AddinView.V101j;
using Depiction.Addin.Common.TileServices;

namespace NAIPGatherer
{
    [AddIn("NAIPGatherer")]
    public class NAIPGatherer : ElementGathererAddinView, IElementGatherer, IElementGathererChangeTitle, IDataRequestView
    {
        private Action<int> ProgressReported;
        private Action<string> TitleChange;

        private const string name = "Imagery (NAIP)";

        public void Cancel()
        {
            IsCanceled = true;
        }

        #region methods required by the IElementGatherer and IElementGathererChangeTitle interfaces
        /// <summary>
        /// a string, visible in the tool tip when the user mouses over the gatherer
        /// </summary>
        public string ToolTipText
        {
            get { return name; }
        }

        /// <summary>
        /// The string displayed to the user
        /// </summary>
        public string DisplayName
        {
            get { return name; }
        }

        /// <summary>
        /// text shown when you hover over the gatherer. Secondary to ToolTipText.
        /// </summary>
        public string HoverText
        {
            get { return name; }
        }

        //Allows a caller to determine if the gatherer was cancelled.
        public bool IsCanceled { get; private set; }

        /// <summary>
        /// The main method of the gatherer.  Based on the data passed by the user, create your elements and relate them to this gatherer.
        /// </summary>
        /// <param name="area">a BoundingBox that dictates the geographic area we want to find elements for</param>
        /// <param name="parameters">A dictionary with key/pair values specific to this gatherer. Not currently utilized.</param>
        /// <returns>an array of elements</returns>
        public IElement[] GatherElements(BoundingBox area, Dictionary<string, string> parameters)
        {
            var tileService = new NAIPTileServiceV2();
            var imageInfo = tileService.GetNAIPImage(area);
            var element = DepictionAccess.Librarian.CreateImageElement(imageInfo);
            return new[] { element };
        }

        /// <summary>
        /// Can this be a dataset for the "Get More Information" action that happens when a user clicks on an empty map?
        /// </summary>
        public bool CanBeUsedForDetails
        {
            get { return true; }
        }

        /// <summary>
        /// Whether this is a live data type that requires constant connectivity and is dynamically updated
        /// </summary>
        public bool IsLiveFeed
        {
            get { return false; }
        }

        /// <summary>
        /// Whether this is a data source that can be refreshed, either dynamically or through some custom user method
        /// </summary>
        public bool IsRefreshable
        {
            get { return false; }
        }

        public bool IsQuickStart
        {
            get { return false; }
        }

        public event Action<int> ReportProgress
        {
            add { lock (this) ProgressReported += value; }
            remove { lock (this) ProgressReported -= value; }
        }

        public event Action<string> ChangeTitle
        {
            add { lock (this) TitleChange += value; }
            remove { lock (this) TitleChange -= value; }
        }
        #endregion
    }
}
