/*
 * Gathers elements from an add-in gatherer for a quickstart item and puts them into the story, in
 * one of three modes chosen in Execute. A live feed that cannot be refreshed loops on a background
 * worker, re-gathering the visible viewport every three minutes or sooner when its wait handle is
 * set. A refreshable gatherer re-gathers on each viewport change, and any other gatherer runs once
 * over the bounding box given to the constructor. Each pass removes this source's older elements
 * through RemoveExistingQuickstartData, then gives the new ones to the displayers that held the
 * old ones and to the element repository. Viewport refreshes share a static corner stack and a
 * semaphore, so one refresh pass runs at a time and the newest viewport replaces any earlier one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Pusher;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Repository;
using Depiction.DomainModel.WebService;
using Depiction.UI.Core;
using Depiction.UI.Core.Interface;
using Depiction.UIElements;

namespace Depiction.VisualModel.Command
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true)]
    internal class GetElementsFromGathererCommand : AbstractBaseCommand
    {
        /// <summary>
        /// One-slot semaphore shared by every instance, so refresh passes from different commands
        /// run one at a time.
        /// </summary>
        private static readonly Semaphore viewportWorkerSem = new Semaphore(1, 1);

        /// <summary>
        /// Shared by every instance. It holds at most the latest viewport's two corners, with
        /// TopLeft pushed first and BottomRight on top, so RefreshElements pops them in reverse
        /// order.
        /// </summary>
        private static Stack viewportStack = new Stack(2);
        private readonly SourceType sourceType;
        private readonly BoundingBox requestBoundingBox;


        private readonly QuickstartItem quickstartData;
        /// <summary>
        /// Counts this command's workers inside the refresh section. A worker that finds it above
        /// zero only updates the stack and leaves the running worker to pick up the new corners.
        /// </summary>
        private int semaphoreCount = 0;

        /// <summary>
        /// Kept so the viewport-change handler can see when the gatherer was canceled.
        /// </summary>
        private ElementGathererProxy elementGatherer;

        public GetElementsFromGathererCommand(QuickstartItem quickstartData, BoundingBox requestBoundingBox, SourceType sourceType)
        {
            this.quickstartData = quickstartData;
            this.requestBoundingBox = requestBoundingBox;
            this.sourceType = sourceType;
        }

        /// <summary>
        /// Handler for canvas viewport changes, attached in Execute only for refreshable gatherers.
        /// </summary>
        private void WorldCanvas_ViewportChangedAction(IViewportWatcher viewportWatcher)
        {
            // Once the gatherer is canceled, the command detaches itself from viewport changes and
            // from the active feed list, so no further refreshes start.
            if (elementGatherer != null && elementGatherer.IsCanceled)
            {
                UIAccess.ExistingActiveFeeds.Remove(elementGatherer as IDataRequestViewInternal);

                VisualAccess.WorldCanvas.ViewportChangedAction -= WorldCanvas_ViewportChangedAction;

                return;
            }

            // Each viewport change gets its own worker, so the canvas event returns at once.
            BackgroundWorker worker = new BackgroundWorker();

            worker.DoWork += worker_DoWork;

            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a worker thread for each viewport change. It pushes the new corners, then either
        /// leaves or performs up to two refresh passes under the shared semaphore.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Clearing first keeps only the newest viewport; corners from a change that has not
            // been processed yet are discarded.
            lock (viewportStack)
            {
                viewportStack.Clear();

                viewportStack.Push(VisualAccess.WorldCanvas.VisibleViewportLatLongSize.TopLeft);
                viewportStack.Push(VisualAccess.WorldCanvas.VisibleViewportLatLongSize.BottomRight);
            }

            if (semaphoreCount > 0)
                return;

            viewportWorkerSem.WaitOne();

            // Incremented only after the semaphore is held, so workers still waiting are not
            // counted.
            Interlocked.Increment(ref semaphoreCount);
            try
            {
                RefreshElements();

                // RefreshElements empties the stack, so a count above zero here means the viewport
                // changed again during the first pass, and one more pass catches up with it.
                if (viewportStack.Count > 0)
                    RefreshElements();
            }
            finally
            {
                viewportWorkerSem.Release();

                Interlocked.Decrement(ref semaphoreCount);
            }
        }

        /// <summary>
        /// Returns true as soon as the worker is started; gathering and any failure notification
        /// happen on the worker.
        /// </summary>
        protected override CommandResult Execute()
        {
            elementGatherer = (ElementGathererProxy)DomainModel.Pusher.ElementGathererRetriever.RetrieveAddin(quickstartData.DataFacade, true);
            elementGatherer.QuickStartData = quickstartData;
            elementGatherer.SourceType = sourceType;

            BackgroundWorker worker = new BackgroundWorker();

            // A live feed that is also refreshable is served by viewport changes instead of the
            // polling loop, and it still gets one initial gather over requestBoundingBox.
            if (elementGatherer.IsLiveFeed && !elementGatherer.IsRefreshable)
                worker.DoWork += worker_DoWorkLiveFeed;
            else
                worker.DoWork += worker_DoWorkGatherElements;

            if (elementGatherer.IsRefreshable)
            {
                VisualAccess.WorldCanvas.ViewportChangedAction += WorldCanvas_ViewportChangedAction;

                UIAccess.ExistingActiveFeeds.Add(elementGatherer as IDataRequestViewInternal);
            }

            // The gatherer and the item travel as an anonymous object, which the DoWork handlers
            // recover with Cast against an anonymous type of the same shape.
            worker.RunWorkerAsync(new {gatherer = (object) elementGatherer, quickStartChoice = (object) quickstartData});
            return new CommandResult(true);
        }

        private void worker_DoWorkLiveFeed(object sender, DoWorkEventArgs e)
        {
            var vals = e.Argument.Cast(new {gatherer = new object(), quickStartChoice = new object()});

            ElementGathererProxy gatherer = (ElementGathererProxy) vals.gatherer;
            QuickstartItem quickStartChoice = (QuickstartItem) vals.quickStartChoice;

            // Manual-reset handle given to the gatherer, so the wait between passes can be cut
            // short by setting it.
            var revealWait = new EventWaitHandle(false, EventResetMode.ManualReset);
            gatherer.WaitHandle = revealWait;

            // Registered here rather than in Execute, because Execute adds only refreshable
            // gatherers to the active feed list.
            UIAccess.ExistingActiveFeeds.Add((IDataRequestViewInternal)gatherer);

            IElement[] elements = null;

            try
            {
                while (!gatherer.IsCanceled)
                {
                    // Each pass reads the viewport as it is at that moment, so the feed follows
                    // panning and zooming.
                    var bb = new BoundingBox(VisualAccess.WorldCanvas.VisibleViewportLatLongSize.TopLeft,
                                             VisualAccess.WorldCanvas.VisibleViewportLatLongSize.BottomRight);

                    // The image size comes from the story's region extent, not from the viewport.
                    bb.MapImageSize = CommonData.Story.RegionExtent.MapImageSize;

                    elements = gatherer.GatherElements(bb, quickStartChoice.Parameters);

                    if (gatherer.IsCanceled)
                        return;


                    if (elements != null)
                    {
                        // Elements from a DataGatherer source are marked as images and get "
                        // (high-res)" appended to their name, both at low weight. For example,
                        // "Roads" becomes "Roads (high-res)". The same step is repeated in
                        // RefreshElements and worker_DoWorkGatherElements.
                        if (sourceType.Equals(SourceType.DataGatherer))
                        {
                            foreach (IElementInternal element in elements)
                            {
                                element.GetProperty("ElementClassification").Set(ElementClassification.Image,
                                                                                 SetWeight.Low);


                                element.GetProperty("DisplayName").Set(element.GetProperty("DisplayName").Value + " (high-res)",
                                                                       SetWeight.Low);
                            }
                        }

                        // Feeds whose display name contains "APRS" (case-sensitive) get Draggable
                        // set to false at the property's existing weight. Elements without that
                        // property are skipped.
                        if (gatherer.DisplayName.Contains("APRS"))
                        {
                            foreach (IElement element in elements)
                            {
                                IProperty p = element.GetProperty("Draggable");
                                if (p != null)
                                {
                                    p.Set(false, p.SetWeight);
                                }
                            }
                        }

                        ICollection<IElementDisplayer> revealers;

                        // Stale elements of this source are removed first, so the displayers that
                        // showed them can be given the new ones.
                        bool removedData = RemoveExistingQuickstartData(quickStartChoice.Name, sourceType, elements, out revealers);

                        AddElementsToRevealers(revealers, elements);

                        // The last argument is true only when no earlier data from this source was
                        // found.
                        CommonData.Story.ElementRepository.AddElementList(elements.ToList(),
                                                                          quickStartChoice.Name,
                                                                          sourceType, !removedData);
                    }

                    revealWait.Reset();
                    // 3 * 60 * 1000 = 180000 ms, a three-minute pause unless the handle is set
                    // sooner. Reset comes first so a signal from an earlier pass does not skip
                    // this wait.
                    revealWait.WaitOne(3 * 60 * 1000);
                }
            }
            catch (Exception)
            {
                // A failure is reported only while no element array is held, so an error in a
                // later pass of a running feed ends the feed without a notice. The notice uses
                // SourceType.AddIn, not the command's sourceType.
                if (elements == null)
                    DepictionAccess.NotificationService.SendCouldNotGetDataNotification(
                                                                                        SourceType.AddIn,
                                                                                        quickStartChoice.Name);
            }
            finally
            {
                // The feed leaves the active list however the loop ends: by cancellation, by an
                // error or by an early return.
                UIAccess.ExistingActiveFeeds.Remove((IDataRequestViewInternal)gatherer);
            }
        }

        private void RefreshElements()
        {
            // A fresh gatherer proxy is retrieved for each pass rather than reusing
            // elementGatherer.
            ElementGathererProxy gatherer = (ElementGathererProxy)DomainModel.Pusher.ElementGathererRetriever.RetrieveAddin(quickstartData.DataFacade, true);
            gatherer.QuickStartData = quickstartData;
            gatherer.SourceType = sourceType;

            QuickstartItem quickStartChoice = quickstartData;

            var notification =
                new NotificationMessage(string.Format("Gathering elements from {0}", gatherer.HoverText));

            // Only refreshable gatherers show the progress message, and the finally block removes
            // it on every exit path, early returns included.
            if (gatherer.IsRefreshable)
                DepictionAccess.NotificationService.Messages.Add(notification);

            try
            {
                LatitudeLongitude bottomRight, topLeft;
                lock (viewportStack)
                {
                    // Fewer than two entries means another pass already took the corners, so there
                    // is nothing new to gather.
                    if (viewportStack.Count < 2)
                        return;
                    bottomRight = (LatitudeLongitude)viewportStack.Pop();
                    topLeft = (LatitudeLongitude)viewportStack.Pop();
                }

                if (topLeft == null || bottomRight == null)
                    return;

                var bb = new BoundingBox(topLeft, bottomRight);

                bb.MapImageSize = CommonData.Story.RegionExtent.MapImageSize;

                // Gathers over the popped viewport; a cancel during the call drops the result.
                IElement[] elements = gatherer.GatherElements(bb, quickStartChoice.Parameters);

                if (gatherer.IsCanceled)
                    return;

                if (elements != null)
                {
                    if (sourceType.Equals(SourceType.DataGatherer))
                    {
                        foreach (IElementInternal element in elements)
                        {
                            element.GetProperty("ElementClassification").Set(ElementClassification.Image,
                                                                             SetWeight.Low);

                            element.GetProperty("DisplayName").Set(element.GetProperty("DisplayName").Value + " (high-res)",
                                                                   SetWeight.Low);
                        }
                    }

                    ICollection<IElementDisplayer> revealers;
                    bool removedData = RemoveExistingQuickstartData(quickStartChoice.Name, sourceType, elements,
                                                                    out revealers);

                    AddElementsToRevealers(revealers, elements);

                    CommonData.Story.ElementRepository.AddElementList(elements.ToList(), quickStartChoice.Name,
                                                                      sourceType, !removedData);
                }

            }
            finally
            {
                if (gatherer.IsRefreshable)
                    DepictionAccess.NotificationService.Remove(notification);
            }
        }

        private void worker_DoWorkGatherElements(object sender, DoWorkEventArgs e)
        {
            var vals = e.Argument.Cast(new {gatherer = new object(), quickStartChoice = new object()});

            IElementGathererInternal gatherer = (IElementGathererInternal)vals.gatherer;
            QuickstartItem quickStartChoice = (QuickstartItem)vals.quickStartChoice;

            IElement[] elements = null;

            // While they run, one-shot gathers are listed as data requests, not as active feeds.
            UIAccess.ExistingDataRequests.Add((IDataRequestViewInternal)gatherer);
            try
            {
                // Uses the bounding box given to the constructor, not the current viewport.
                elements = gatherer.GatherElements(requestBoundingBox, quickStartChoice.Parameters);

                if (gatherer.IsCanceled)
                    return;

                if (elements != null)
                {
                    if (sourceType.Equals(SourceType.DataGatherer))
                    {
                        foreach (IElementInternal element in elements)
                        {
                            element.GetProperty("ElementClassification").Set(ElementClassification.Image,
                                                                             SetWeight.Low);

                            element.GetProperty("DisplayName").Set(element.GetProperty("DisplayName").Value + " (high-res)",
                                                                   SetWeight.Low);
                        }
                    }

                    ICollection<IElementDisplayer> revealers;
                    bool removedData = RemoveExistingQuickstartData(quickStartChoice.Name, sourceType, elements, out revealers);

                    var autoAdd = true;

                    string quickAdd;

                    // An AutoAdd parameter overrides the default of true. Convert.ToBoolean
                    // accepts "true" or "false" in any letter case, and any other text throws
                    // FormatException, which the catch turns into a could-not-get-data notice.
                    if (quickStartChoice.Parameters.TryGetValue("AutoAdd", out quickAdd))
                        autoAdd = Convert.ToBoolean(quickAdd, CultureInfo.InvariantCulture);

                    AddElementsToRevealers(revealers, elements);

                    // Added to the story only when AutoAdd allows it and no earlier data from this
                    // source was found. For example, AutoAdd "false" keeps the flag false even on
                    // a first load.
                    CommonData.Story.ElementRepository.AddElementList(elements.ToList(), quickStartChoice.Name,
                                                                      sourceType, autoAdd && !removedData);
                }
            }
            catch (Exception)
            {
                elements = null; // told once, below
            }
            finally
            {
                // Covers both a gatherer that returned null and any exception, since the catch
                // turns an exception into a null array.
                if (elements == null)
                {
                    DepictionAccess.NotificationService.SendCouldNotGetDataNotification(sourceType, quickStartChoice.Name);
                }

                UIAccess.ExistingDataRequests.Remove((IDataRequestViewInternal)gatherer);
            }
        }

        /// <summary>
        /// Shared with AddElementsFromUrlCommand. Only AddIn and QuickStartData sources are
        /// handled; for any other type, revealers is null and the result is false. Every element
        /// tagged with this source is checked: each revealer and the primary displayer holding it
        /// is collected into a hash set without duplicates, and the element is deleted unless it is
        /// in the new list. For example, three old elements, one shown in revealer R, with one of
        /// them returned again, give two deletions, a set holding R (plus the primary displayer if
        /// it held any) and true.
        /// </summary>
        public static bool RemoveExistingQuickstartData(string sourceName, SourceType sourceType,
            IEnumerable<IElement> elements, out ICollection<IElementDisplayer> revealers)
        {
            if (sourceType.Equals(SourceType.AddIn) || sourceType.Equals(SourceType.QuickStartData))
            {
                string tag = ElementRepositoryBase.CreateSourceTag(sourceName, sourceType);
                revealers = new HashSet<IElementDisplayer>();
                ReadOnlyCollection<IElement> elementsByTag = Depiction.Core.CommonData.Story.Tags.GetElementsByTag(tag);

                foreach (IElement elem in elementsByTag)
                {
                    foreach (IRevealer revealer in DomainModel.DomainAccess.VisualData.RevealerCollection)
                    {
                        if (revealer.ContainsElement(elem))
                            revealers.Add(revealer);
                    }

                    if (DomainModel.DomainAccess.VisualData.PrimaryDisplayer.ContainsElement(elem))
                        revealers.Add(DomainModel.DomainAccess.VisualData.PrimaryDisplayer);

                    // Contains compares by the elements' equality, so an old element that the
                    // gatherer returned again is kept rather than deleted.
                    if (!elements.Contains(elem))

                        elem.Delete();
                }

                // True whenever tagged elements existed, even if none were deleted because all of
                // them came back.
                return elementsByTag.Count > 0;
            }

            revealers = null;
            return false;
        }

        /// <summary>
        /// Does nothing if either collection is null, which is what RemoveExistingQuickstartData
        /// gives for the source types it skips.
        /// </summary>
        public static void AddElementsToRevealers(ICollection<IElementDisplayer> revealers, ICollection<IElement> elements)
        {
            if (revealers == null || elements == null)
                return;

            foreach (IElementDisplayer ir in revealers)
            {
                ir.AddElements(elements);
            }

            // After the displayers are filled, the currently selected revealer is passed to
            // SelectRevealer again with false. This is skipped when there are no revealers, no
            // elements or no selection.
            if (revealers.Count > 0 && elements.Count > 0 &&
                VisualAccess.VisualElementHolder.DisplayContentActions.SelectedRevealer != null)
                VisualAccess.DepictionDisplayContent.SelectRevealer(
                                                                    VisualAccess.VisualElementHolder.DisplayContentActions.SelectedRevealer,
                                                                    false);
        }
    }
}
