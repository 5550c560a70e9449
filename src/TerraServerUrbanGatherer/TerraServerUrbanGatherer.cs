/*
 * Downloads one JPEG of urban-area imagery for a bounding box from a TerraServer WMS GetMap
 * endpoint and wraps it as a single image element. GatherElements builds the request URL,
 * downloads the image, then has the librarian create the element. Cancel only sets a flag, which
 * GatherElements checks after the download and after element creation, returning null if it is
 * set.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.API.Interface;
using Depiction.ElementGatherer.AddinView.V101j;
using Depiction.API.Service;
using System.Xml.Serialization;


using System.Windows.Threading;
using System.Net.NetworkInformation;

namespace TerraServerUrbanGatherer
{
    [AddIn("TerraServerUrbanGatherer")]
    public class TerraServerUrbanGatherer : ElementGathererAddinView, IElementGatherer, IElementGathererChangeTitle, IDataRequestView
    {
        /// <summary>
        /// Shared by the image element's title, tooltip, display name and hover text.
        /// </summary>
        const string name = "Imagery – Urban Hi-Res (TerraServer)";
        #region IElementGatherer Members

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

        public IElement[] GatherElements(BoundingBox Region, Dictionary<String, String> Parameters)
        {
            // Clears any Cancel left over from an earlier call so it cannot abort this one.
            IsCanceled = false;

            // BBOX is ordered left, bottom, right, top. InvariantCulture keeps decimal points as
            // periods in every locale, so -122.5 is never written as -122,5.
            string url = string.Format(System.Globalization.CultureInfo.InvariantCulture, "http://terraserver-usa.com/ogcmap6.ashx?version=1.1.1&request=GetMap&Layers=UrbanArea&Styles=&SRS=EPSG:4326&BBOX={0},{1},{2},{3}&width={4}&height={5}&format=image/jpeg&Exceptions=se_xml",
                Region.Left, Region.Bottom, Region.Right, Region.Top, Region.MapImageSize.Width, Region.MapImageSize.Height);

            var imageElementInfo = new ImageElementInfo("TerraServer", name);

            // Height goes before width here, and both are cast to int, which drops any fractional
            // size.
            imageElementInfo.SetMap(Region.TopLeft, Region.BottomRight,
                                    ImageDownloadService.DownloadImage(url, (int)Region.MapImageSize.Height,
                                                                       (int)Region.MapImageSize.Width));
            // Cancel does not interrupt the download; the flag is only checked once it returns.
            if (IsCanceled) return null;

            IElement element = DepictionAccess.Librarian.CreateImageElement(imageElementInfo);
            if (element == null)
                return null;
            if (IsCanceled) return null;
            return new[] { element };
        }

        public bool CanBeUsedForDetails { get { return true; } }
        public bool IsLiveFeed { get { return false; } }

        public void Cancel()
        {
            IsCanceled = true;
        }
        public bool IsCanceled { get; private set; }

        #endregion
        #region IElementGathererChangeTitle Members

        #endregion

        #region IDataRequestView Members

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
