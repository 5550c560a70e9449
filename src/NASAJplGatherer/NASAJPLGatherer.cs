/*
 * Builds one georeferenced image element for the requested region from a single JPEG fetched by a
 * WMS GetMap request sized to the region's map image, then passes it to the librarian to create
 * the element. Cancel only sets a flag. GatherElements checks that flag after the download and
 * again after element creation, and returns null if it is set. The tooltip, display and hover
 * texts all return the same constant.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using Depiction.API.Entity;
using System.Globalization;
using System.Drawing;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.API.Service;
using Depiction.ElementGatherer.AddinView.V101j;

namespace NASAJplGatherer
{
    /// <summary>
    /// NASA JPL Gatherer
    /// </summary>
    [AddIn("NASAJPLGatherer", Version = "1.0.0")]
    public class NASAJPLGatherer : ElementGathererAddinView, IElementGatherer, IElementGathererChangeTitle, IDataRequestView
    {

        private const string name = "Imagery (NASA Landsat 7)";

        public bool IsQuickStart { get { return false; } }

        #region IElementGatherer Implementation
        public event Action<int> ReportProgress;
        public event Action<string> ChangeTitle;

        public Depiction.API.Interface.IElement[] GatherElements(Depiction.API.ValueObject.BoundingBox Region, Dictionary<string, string> Parameters)
        {
            var cultureInfo = CultureInfo.InvariantCulture;
            string urlTemplate = "http://wms.jpl.nasa.gov/wms.cgi?request=GetMap&layers=global_mosaic&srs=EPSG:4326&width={4}&height={5}&bbox={0},{1},{2},{3}&format=image/jpeg&version=1.1.1&styles=visual";
                                               
            // The bbox is filled as Left, Bottom, Right, Top (min lon, min lat, max lon, max lat),
            // the axis order WMS 1.1.1 uses for EPSG:4326. The invariant culture keeps a value
            // like -122.5 from being written as -122,5.
            string url = string.Format(cultureInfo, urlTemplate, Region.Left, Region.Bottom, Region.Right, Region.Top, Region.MapImageSize.Width, Region.MapImageSize.Height);

            var imgToMake = new ImageElementInfo("JPL OnEarth", name);
            // DownloadImage takes height before width, the reverse of the template's placeholder
            // order.
            imgToMake.SetMap(Region.TopLeft, Region.BottomRight, ImageDownloadService.DownloadImage(url, (int)Region.MapImageSize.Height, (int)Region.MapImageSize.Width));

            // Cancellation is seen only after the download returns, so a cancel during the
            // download does not stop it.
            if (IsCanceled) return null;

            var imageElement = Depiction.API.DepictionAccess.Librarian.CreateImageElement(imgToMake);
            // A failed element creation gives the same null result as a cancel.
            if (imageElement == null) return null;

            if (IsCanceled) return null;

            return new[] { imageElement };
        }

        public bool CanBeUsedForDetails { get { return false; } }

        public bool IsLiveFeed { get { return false; } }

        public void Cancel()
        {
            IsCanceled = true;
        }

        public bool IsCanceled { get; private set; }

        public string ToolTipText { get { return name; } }

        public string DisplayName { get { return name; } }

        public string HoverText { get { return name; } }
        #endregion
    }
}
