/*
 * Fetches a topographic map image for a requested bounding box from a WMS GetMap endpoint and
 * wraps it as a single image element. GatherElements builds the request URL from the region's
 * edges and pixel size, downloads the image, pins it to the region's corners and asks the
 * librarian to create the element. A cancel flag set by Cancel is checked between these steps.
 * Cancellation, a null element or any exception all return null instead of an array.
 */
using System;
using System.Collections.Generic;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.ElementGatherer.AddinView.V101j;
using System.AddIn;
using Depiction.API.Service;

namespace TerraServerTopoGatherer
{
    [AddIn("TerraServerTopoGatherer")]
    public class TerraServerTopoGatherer : ElementGathererAddinView, IElementGatherer, IElementGathererChangeTitle, IDataRequestView
    {
        /// <summary>
        /// Reused as the tooltip, display name, hover text and image element name.
        /// </summary>
        private const string name = "Topographic Map (TerraServer)";

        public bool IsRefreshable
        {
            get { return false; }
        }

        public bool IsQuickStart
        {
            get { return false; }
        }

        public event Action<int> ReportProgress;

        public event Action<string> ChangeTitle;

        public IElement[] GatherElements(BoundingBox Region, Dictionary<string, string> Parameters)
        {
            // Reset so that a cancel from an earlier run does not abort this one.
            IsCanceled = false;
            try
            {
                // The invariant culture keeps the decimal separator as '.' in every locale. BBOX
                // is filled as left, bottom, right, top, and a 800x600 map size gives
                // width=800&height=600.
                String url = String.Format(System.Globalization.CultureInfo.InvariantCulture,
                    @"http://terraserver-usa.com/ogcmap6.ashx?version=1.1.1&request=GetMap&Layers=DRG&Styles=&SRS=EPSG:4326&BBOX={0},{1},{2},{3}&width={4}&height={5}&format=image/jpeg&Exceptions=se_xml",
                    Region.Left, Region.Bottom, Region.Right, Region.Top, Region.MapImageSize.Width, Region.MapImageSize.Height);
                ImageElementInfo eleInfo = new ImageElementInfo("TerraServer", name);
                // DownloadImage takes height before width, which is the reverse of the URL's
                // order.
                eleInfo.SetMap(Region.TopLeft, Region.BottomRight,
                    ImageDownloadService.DownloadImage(url, (int)Region.MapImageSize.Height, (int)Region.MapImageSize.Width));
                // Checked after the download, so a cancel that arrives mid-download discards the
                // image before any element is created.
                if (IsCanceled) return null;
                IElement ele = DepictionAccess.Librarian.CreateImageElement(eleInfo);

                if (ele == null) return null;

                if (IsCanceled) return null;
                return new IElement[] { ele };
            }
            catch { return null; }

        }

        public bool CanBeUsedForDetails
        {
            get { return true; }
        }

        public bool IsLiveFeed
        {
            get { return false; }
        }

        public void Cancel()
        {
            IsCanceled = true;
        }

        /// <summary>
        /// Changed only by Cancel and by the reset at the start of GatherElements.
        /// </summary>
        public bool IsCanceled { get; private set; }

        #region IElementGatherer Members


        public string ToolTipText
        {
            get { return name; }
        }

        public string DisplayName
        {
            get { return name; }
        }

        public string HoverText
        {
            get { return name; }
        }

        #endregion
    }
}
