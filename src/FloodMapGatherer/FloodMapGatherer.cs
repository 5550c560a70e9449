/*
 * Fetches flood hazard map elements for a bounding box as a System.AddIn element gatherer add-in.
 * GatherElements adds a default catalog id and element type to the parameters when they are
 * missing, then hands the area and parameters to the shared portal element retriever and returns
 * its result unchanged.
 */
namespace FloodMapGatherer
{
	using System.ComponentModel;

	using Depiction.API;
	using Depiction.API.Enums;
	using Depiction.API.Service;
	using Depiction.API.ValueObject;
	using Depiction.ElementGatherer.AddinView.V101j;
	using System;
	using System.Collections.Generic;

	using Depiction.API.Interface;
    using System.AddIn;

    [AddIn("FloodMapGatherer")]
    public class FloodMapGatherer : ElementGathererAddinView, IElementGatherer, IElementGathererChangeTitle, IDataRequestView
    {
        /// <summary>
        /// One label backs ToolTipText, DisplayName and HoverText, so changing it renames all
        /// three.
        /// </summary>
        const string gathererName = "Flood Hazard Map SFHA (FEMA)";

        public void Cancel()
        {
            // The setter is private, so this is the only way the flag becomes true.
            this.IsCanceled = true;
        }

        public string ToolTipText { get { return gathererName; } }

        public string DisplayName { get { return gathererName; } }

        public string HoverText { get { return gathererName; } }
        public bool IsCanceled { get; private set; }

        public event Action<int> ReportProgress;
        
        public event Action<string> ChangeTitle;

		public IElement[] GatherElements(BoundingBox area, Dictionary<string, string> parameters) 
		{
            // Defaults go into the caller's own dictionary, so they remain there afterwards; the
            // key checks keep any caller-supplied value and stop Add from throwing on duplicate
            // keys.
            if (!parameters.ContainsKey("portalcatalogid"))
            {
                parameters.Add("portalcatalogid", "355952");
            }

            if (!parameters.ContainsKey("elementType"))
            {
                parameters.Add("elementType", "Depiction.Plugin.Image");
            }

			// The caller's parameters, now including any defaults, are sent with
			// SourceType.ElementGatherer.
			var elements = DepictionAccess.PortalElementRetriever.RequestElementsFromPortal(area, parameters, SourceType.ElementGatherer);

			return elements;
		}

		public bool CanBeUsedForDetails { get { return true; } }

		public bool IsLiveFeed { get { return false; } }

		public bool IsRefreshable { get { return false; } }

		public bool IsQuickStart { get { return false; } }
	}
}
