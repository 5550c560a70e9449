/*
 * Fetches one aerial image covering a requested region and returns it as a single image element.
 * GatherElements builds a WMS GetMap request from the region's edges and pixel size, downloads the
 * JPEG, pins it to the region's corners and asks the librarian to build the element. Cancel only
 * sets a flag. GatherElements clears that flag on entry and checks it after the download and after
 * element creation, so a cancel takes effect between those steps rather than interrupting them. An
 * exception, a null element or a cancel yields null instead of an array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using Depiction.API.ValueObject;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.ElementGatherer.AddinView.V101j;
using System.AddIn;
using System.Windows;
using System.Globalization;

namespace TerraServerSatelliteGatherer
{
    [AddIn("TerraServerSatelliteGatherer")]
    public class TerraServerSatelliteGatherer : ElementGathererAddinView, IElementGatherer, IElementGathererChangeTitle, Depiction.API.Interface.IDataRequestView
    {
        private const string name = "Imagery (TerraServer)";

        public bool IsRefreshable
        {
            get { return false; }
        }

        public bool IsQuickStart
        {
            get { return false; }
        }

        private Action<int> m_reportProgress;
        public event Action<int> ReportProgress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_reportProgress += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_reportProgress -= value; }
        }

        public IElement[] GatherElements(BoundingBox Region, Dictionary<string, string> Parameters)
        {
            // Reset so a Cancel left over from an earlier gather does not abort this one; a Cancel
            // that arrives before this line is lost.
            IsCanceled = false;
            String url;
            ImageElementInfo imageInfo;
            IElement[] elements;
            try
            {
                // BBOX is ordered left, bottom, right, top, the minimum then the maximum of each
                // axis in EPSG:4326 degrees. Invariant culture keeps decimal points, giving 47.5
                // rather than 47,5 under any locale.
                url = string.Format(CultureInfo.InvariantCulture, "http://terraserver-usa.com/ogcmap6.ashx?version=1.1.1&request=GetMap&Layers=DOQ&Styles=&SRS=EPSG:4326&BBOX={0},{1},{2},{3}&width={4}&height={5}&format=image/jpeg&Exceptions=se_xml", Region.Left, Region.Bottom, Region.Right, Region.Top, Region.MapImageSize.Width, Region.MapImageSize.Height);
                imageInfo = new ImageElementInfo("TerraServer", name);
                // Height is passed before width here, the reverse of the URL's order.
                imageInfo.SetMap(Region.TopLeft, Region.BottomRight, ImageDownloadService.DownloadImage(url, (int)Region.MapImageSize.Height, (int)Region.MapImageSize.Width));

                if (IsCanceled)
                {
                    elements = null;
                }
                else
                {
                    var element = DepictionAccess.Librarian.CreateImageElement(imageInfo);

                    if (element == null) return null;

                    if (IsCanceled)
                    {
                        return null;
                    }

                    return new[] { element };
                }
            }
            catch
            {
                elements = null;
            }

            return elements;
        }

        public bool CanBeUsedForDetails
        {
            get { return true; }
        }

        private Action<String> m_changeTitle;

        public event Action<string> ChangeTitle
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { m_changeTitle += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { m_changeTitle -= value; }
        }
        public bool IsLiveFeed
        {
            get { return false; }
        }

        public void Cancel()
        {
            // Only sets the flag; a download already in progress keeps running until it returns.
            IsCanceled = true;
        }

        public bool IsCanceled { get; private set; }

        public string ToolTipText
        {
            get
            {
                return name;
            }
        }

        public string DisplayName
        {
            get { return name; }
        }

        public string HoverText
        {
            get { return name; }
        }
    }
}
