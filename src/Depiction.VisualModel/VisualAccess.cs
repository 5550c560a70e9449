/*
 * Holds static, process-wide references to the main window's UI parts and coordinate converters,
 * along with helpers that link them to domain services. Quickstart data comes from
 * GetQuickstartData, which fetches region codes and sources from web services and merges in
 * installed quickstart element gatherers. It caches the result in a static field until
 * ClearQuickstartData is called. That array then feeds GetDepictionGeocoder for geocoder entries
 * and GetQuickStartDataCommands for all other entries. Region checks convert positions through
 * PixelConverter and compare them against the story's region extent, so PixelConverter,
 * WorldCanvas and CommonData.Story must be set before those calls. ClearDataRequests cancels and
 * empties the shared request, feed and live report lists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Media.Animation;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.Service;
using Depiction.DomainModel.Pusher;
using Depiction.DomainModel;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.Repository;
using Depiction.DomainModel.Service.Geocoder;
using Depiction.DomainModel.WebService;
using Depiction.PortalAccess.Repository;
using Depiction.PortalAccess.Service;
using Depiction.Resources;
using Depiction.UI.Core;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.CustomControls;
using Depiction.VisualModel.Command;
using Depiction.VisualModel.Entity;
using Depiction.VisualModel.Factory;
using Depiction.VisualModel.WpfOverrides;
using Microsoft.Win32;
using Depiction.VisualModel;
using Depiction.UIElements;
using Depiction.Core;
using Depiction.Utility;
using System.Windows.Shapes;
using Depiction.UI.Core.Factory;
using Media = System.Windows.Media;

namespace Depiction.VisualModel
{
    public static class VisualAccess
    {
        /// <summary>
        /// Cached result of GetQuickstartData; null means it has not been fetched yet or was
        /// cleared, so the next call queries the web services again.
        /// </summary>
        private static QuickstartItem[] quickstartItems;

        #region UI objects
        public static DepictionMainWindow DepictionWindow { get; set; }
        public static DepictionCanvasVisualModelHack WorldCanvas { get; set; }
        public static Canvas MainDialogCanvas { get; set; }
        public static Canvas MenuCanvas { get; set; }
        public static Grid LayoutRootGrid { get; set; }
        public static Grid WorldCanvasHolderGrid { get; set; }
        public static Grid MenuAndInfoHolderGrid { get; set; }
        public static MenuControl DepictionMenuControl { get; set; }
        public static FileMenu DepictionFileMenuContent { get; set; }
        public static HelpMenuContent DepictionHelpMenuContent { get; set; }
        public static ManageContent DepictionManageContent { get; set; }
        public static DisplayContent DepictionDisplayContent { get; set; }
        public static AddContent DepictionAddContent { get; set; }
        public static InteractionsControl DepictionInteractions { get; set; }
        public static List<ElementInfo> DepictionElementInfo { get; set; }
        public static CopyElementToLibrary DepictionCopyElementToLibrary { get; set; }
        public static SendToEmail DepictionSendToEmail { get; set; }
        public static Entity.TempVisualElementHolder VisualElementHolder { get; set; }
        public static IGeoConverter PixelConverter { get; set; }
        public static CompositeCoordinateConverter ScreenPixelConverter { get; set; }
        /// <summary>
        /// Backed by a field initialized to an empty list, so reading it before any set returns a
        /// usable list; the setter can still replace it with any value, including null.
        /// </summary>
        public static List<ContextMenu> ContextMenuList { get { return contextMenuList; } set { contextMenuList = value; } }
        private static List<ContextMenu> contextMenuList = new List<ContextMenu>();

        public static LatitudeLongitude ClickedPosition { get; set; }
        /// <summary>
        /// Stores the activation code in the persisted application settings, and each set saves
        /// them at once so the code survives a restart.
        /// </summary>
        public static string ActivationCode
        {
            get
            {
                // Maps both a null and an empty stored value to String.Empty, so callers never
                // receive null.
                return !String.IsNullOrEmpty(Properties.Settings.Default.ActivationCode) ? Properties.Settings.Default.ActivationCode : String.Empty;
            }
            set
            {
                Properties.Settings.Default.ActivationCode = value;
                Properties.Settings.Default.Save();
            }
        } 

        #endregion

        #region Connect UI & Logic

        /// <summary>
        /// Binds the main window's interaction indicator to DomainAccess.Router one-way: its
        /// latched visibility follows Router.Processing and its status text follows
        /// Router.ProgressMessage.
        /// </summary>
        internal static void ConnectActivityWidgetToRouter()
        {
            Binding processingBinding = new Binding { Path = new PropertyPath("Processing"), Mode = BindingMode.OneWay, Source = DomainAccess.Router }
            ;

            // Does nothing when DepictionWindow is null, so this can be called before the main
            // window exists without throwing.
            if (DepictionWindow != null && DepictionWindow is DepictionMainWindow)
                DepictionWindow.InteractionRunningIndicator.SetBinding(InteractionsStatusIndicator.LatchedIsVisibleProperty, processingBinding);

            // A fresh Binding is built for the second target property; only the variable name is
            // reused.
            processingBinding = new Binding { Path = new PropertyPath("ProgressMessage"), Mode = BindingMode.OneWay, Source = DomainAccess.Router }
            ;
            if (DepictionWindow != null && DepictionWindow is DepictionMainWindow)
                DepictionWindow.InteractionRunningIndicator.SetBinding(InteractionsStatusIndicator.StatusMessageProperty, processingBinding);
        }

        /// <summary>
        /// Is the mouse within the active region.
        /// </summary>
        public static bool IsInRegion(MouseEventArgs mouseEvent)
        {
            // Takes the mouse position relative to WorldCanvas, giving canvas pixels for the
            // region test.
            return IsInRegion(mouseEvent.GetPosition(WorldCanvas));
        }

        /// <summary>
        /// Is the position within the active region.
        /// </summary>
        public static bool IsInRegion(LatitudeLongitude position)
        {
            // Projects the geographic position to canvas pixels with PixelConverter, the same
            // conversion applied to the region extent below.
            return IsInRegion(PixelConverter.WorldToGeoCanvas(position));
        }

        /// <summary>
        /// Is the canvas point within the active region.
        /// </summary>
        private static bool IsInRegion(Point position)
        {
            // Both extent corners are converted to pixels, and Rect(Point, Point) takes the
            // smallest rectangle holding both, so the test works whichever way the converter's y
            // axis runs; points on the edge count as inside.
            var worldExtent = CommonData.Story.RegionExtent;
            var extentInPixels = new Rect(
                    PixelConverter.WorldToGeoCanvas(worldExtent.TopLeft),
                    PixelConverter.WorldToGeoCanvas(worldExtent.BottomRight));

            return (extentInPixels.Contains(position));
        }

        #endregion

        public static void ClearQuickstartData()
        {
            quickstartItems = null;
        }
        /// <summary>
        /// Gets the quickstart data.
        /// </summary>
        /// <returns>Returns the data or an empty array.</returns>
        public static QuickstartItem[] GetQuickstartData()
        {
            // On a cache hit the earlier array is returned without contacting any web service.
            if (quickstartItems != null) return quickstartItems;

            // Region codes are looked up only when the story has none; a null reply from the
            // service is replaced by an empty array before it is handed to AddRegionCodes.
            if (CommonData.Story.RegionCodes == null || CommonData.Story.RegionCodes.Length == 0)
            {
                string[] regionCodes = WebServiceFacade.GetRegionCodesForRegion(CommonData.Story.RegionExtent);
                if (regionCodes != null)
                    ((Story)CommonData.Story).AddRegionCodes(regionCodes);
                else
                {
                    ((Story)CommonData.Story).AddRegionCodes(new string[] { });
                }
            }


            // A null reply from the source lookup leaves retrievedItems empty instead of failing,
            // so installed gatherers can still be offered.
            QuickstartItem[] retrievedsources = WebServiceFacade.GetQuickstartSourcesByRegionCodes(CommonData.Story.RegionCodes);

            var retrievedItems = new List<QuickstartItem>();
            if (retrievedsources != null)
            {
                retrievedItems = new List<QuickstartItem>(retrievedsources);
            }

            //Add in the installed client side IElementGatherers that are Quickstart
            foreach (var addinToken in AddinRepository.InstalledElementGatherers)
            {
                // Each installed gatherer is retrieved just to read IsQuickStart, and
                // non-quickstart ones are skipped; it must also implement IDataRequestView, or the
                // DisplayName cast throws.
                var elem = ElementGathererRetriever.RetrieveAddin(addinToken.Key, false);
                if (!elem.IsQuickStart)
                {
                    continue;
                }

                // ElementType "ElementGatherer" keeps the entry out of GetDepictionGeocoder, and
                // the add-in key stored as DataFacade is what GetQuickStartDataCommands routes on.
                var qsData = new QuickstartItem
                {
                    Description = elem.Description,
                    ElementType = "ElementGatherer",
                    DataFacade = addinToken.Key,
                    Name = ((IDataRequestView)elem).DisplayName
                };

                retrievedItems.Add(qsData);
            }

            // The merged list is cached before the warnings below, so even an empty or partial
            // result is reused until ClearQuickstartData is called.
            VisualAccess.quickstartItems = retrievedItems.ToArray();

            // Warnings are sent only when the story's region codes are an empty array, as after
            // the null-reply path above.
            if (CommonData.Story.RegionCodes != null && CommonData.Story.RegionCodes.Length == 0)
            {
                // When nothing at all came back, the stock could-not-retrieve message is sent; if
                // some items arrived (for example local gatherers), the text instead says the list
                // may be incomplete.
                if (VisualAccess.quickstartItems != null && VisualAccess.quickstartItems.Length == 0)
                {
                    DepictionAccess.NotificationService.SendNotification(StringConstants.CouldNotRetrieveQuickstartData);
                }
                else
                {
                    DepictionAccess.NotificationService.SendNotification(
                        String.Format("{0} could not retrieve the full list of Quickstart data for your area. You might not be connected to the Internet, or the service may be having problems. Please restart {0}.", UIAccess.Product.ProductName));
                }
            }

            if (VisualAccess.quickstartItems != null)
                return VisualAccess.quickstartItems;

            return new QuickstartItem[] { };
        }

        /// <summary>
        /// Creates the depiction geocoder with current relevant quickstart choices.
        /// </summary>
        /// <param name="quickstartData"></param>
        /// <returns></returns>
        public static DepictionGeocoder GetDepictionGeocoder(QuickstartItem[] quickstartData)
        {
            // LatLongGeoCoder is always placed first, so the built geocoder holds at least one
            // geocoder even for null or empty quickstart data.
            List<IGeocoder> geocoders = new List<IGeocoder> {new LatLongGeoCoder()};
            if (quickstartData != null)
            {
                foreach (var quickstartChoice in quickstartData)
                {
                    // Matching is case-insensitive through ToLower, so "Geocoder" and "GEOCODER"
                    // both qualify; a null ElementType would throw NullReferenceException here.
                    if (quickstartChoice.ElementType.ToLower() != "geocoder")
                        continue;

                    // A null result means no add-on handles this DataFacade; the user is notified
                    // and only that entry is dropped, not the whole geocoder.
                    var retrieveGeocoder = GeocoderRetriever.RetrieveGeocoder(quickstartChoice.DataFacade, quickstartChoice.Parameters);
                    if (retrieveGeocoder != null)
                        geocoders.Add(retrieveGeocoder);
                    else
                        DepictionAccess.NotificationService.SendNotification("You do not have an add-on for the " + quickstartChoice.Name);
                }
            }

            // The shared CommonData.GeocodingCache is passed in together with the geocoders, kept
            // in list order.
            var geocoder = new DepictionGeocoder(CommonData.GeocodingCache, geocoders.ToArray());
            return geocoder;
        }

        /// <summary>
        /// Gets the quick start data commands.
        /// </summary>
        /// <param name="quickstartChoices">The quickstart choices.</param>
        /// <returns></returns>
        public static List<Selector<ElementViewModel>> GetQuickStartDataCommands(QuickstartItem[] quickstartChoices)
        {
            List<Selector<ElementViewModel>> retVal = new List<Selector<ElementViewModel>>();
            // quickstartChoices must not be null, because Where is called on it directly; every
            // geocoder entry is filtered out, since GetDepictionGeocoder handles those.
            foreach (QuickstartItem item in quickstartChoices.Where(qd => qd.ElementType.ToLower() != "geocoder"))
            {
                // Routing is by DataFacade: "portal" entries map to catalog commands chosen by
                // ElementType, and anything else becomes a gatherer command over the story's
                // region extent.
                switch (item.DataFacade.ToLower())
                {
                    case "portal":
                        {
                            // A portal entry without a "catalogid" parameter is skipped; continue
                            // moves on to the next item of the foreach, not out of the switch.
                            if (!item.Parameters.ContainsKey("catalogid"))
                                continue;
                            // A portal entry whose type is none of elevation, waterbody or image
                            // adds nothing; for example, ElementType "roads" with a catalogid is
                            // dropped without notice.
                            switch (item.ElementType.ToLower())
                            {
                                case "elevation":
                                    retVal.Add(
                                        new Selector<ElementViewModel>
                                            {
                                                IsSelected = false,
                                                Target = ElementViewModelFactory.Instance.GetViewModel(item.Name, item.Description,
                                                                                     new GetCoverageCommand(
                                                                                         true,
                                                                                         item.Parameters["catalogid"],
                                                                                         item.Name))
                                            });
                                    break;
                                case "waterbody":
                                    retVal.Add(
                                        new Selector<ElementViewModel>
                                            {
                                                IsSelected = false,
                                                Target = ElementViewModelFactory.Instance.GetViewModel(item.Name, item.Description,
                                                                                     new GetWaterBodiesCommand(
                                                                                         true,
                                                                                         item.Parameters["catalogid"],
                                                                                         item.Name))
                                            });
                                    break;
                                case "image":
                                    retVal.Add(
                                        new Selector<ElementViewModel>
                                            {
                                                IsSelected = false,
                                                Target = ElementViewModelFactory.Instance.GetViewModel(item.Name, item.Description,
                                                                                     new GetImageCommand(
                                                                                         true,
                                                                                         item.Parameters["catalogid"],
                                                                                         item.Name))
                                            });
                                    break;
                            }
                            // Ends the portal case so it never reaches the default gatherer
                            // branch.
                            break;
                        }
                    default:
                        // Every non-portal entry, including installed element gatherers, becomes a
                        // gatherer command that is given the whole item, the story's region extent
                        // and SourceType.Unknown.
                        retVal.Add(
                            new Selector<ElementViewModel>
                                {
                                    IsSelected = false,
                                    Target = ElementViewModelFactory.Instance.GetViewModel(item.Name, item.Description,
                                                                          new GetElementsFromGathererCommand(item, CommonData.Story.RegionExtent, SourceType.Unknown))
                                });
                        break;
                }
            }

            return retVal;
        }

	    /// <summary>
        /// Clears the existing data requests.
        /// </summary>
        public static void ClearDataRequests()
        {
			// Each list is copied with ToArray before looping, so the loop never walks the live
			// collection while Cancel runs; Clear then empties it whatever Cancel did.
			var existingDataRequests = UIAccess.ExistingDataRequests.ToArray();
			foreach (var dataRequest in existingDataRequests)
			{
				dataRequest.Cancel();
			}

			UIAccess.ExistingDataRequests.Clear();

			// Active feeds go through the same sequence: snapshot, cancel each one, then clear.
			var existingActiveFeeds = UIAccess.ExistingActiveFeeds.ToArray();
			foreach (var existingActiveFeed in existingActiveFeeds)
			{
				existingActiveFeed.Cancel();
			}
			UIAccess.ExistingActiveFeeds.Clear();

			// Live reports are handled the same way, so after this call all three shared lists are
			// empty.
			var existingLiveReports = UIAccess.ExistingLiveReports.ToArray();
            foreach (var existingLiveReport in existingLiveReports)
			{
				existingLiveReport.Cancel();
			}
			UIAccess.ExistingLiveReports.Clear();
        }
    }
}
