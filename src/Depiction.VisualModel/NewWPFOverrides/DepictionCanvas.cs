/*
 * Keeps one shared observable collection of elements and binds it to a set of item controls that
 * draw icons, zones of influence and images, while labels and the story's annotations reach their
 * own controls separately. Elements arrive through AddElements, AddElementVisuals or the
 * repository's new-element event, and the canvas subscribes to each element's delete and child
 * events so the collection follows later changes. Quickstart elements carrying image metadata go
 * to a revealer instead of the collection. WriteXml stores only element keys and the keys of
 * elements whose labels are shown; after ReadXml, the members that call AssertIsReady throw until
 * RestoreElements turns those keys back into element objects.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using Depiction.DataExport;
using Depiction.UI.Core;
using Depiction.UI.Core.Interface;
using Depiction.UIElements.DepictionItemsControls;
using Polygon=System.Windows.Shapes.Polygon;
using Rectangle=System.Windows.Shapes.Rectangle;

#endregion

namespace Depiction.VisualModel.NewWPFOverrides
{
    public class DepictionCanvas : NotifyPropertyChangedBase, IElementDisplayer, IXmlSerializable
    {
        /// <summary>
        /// Tags every item control through ParentID and is passed to IElementView.Hide, tying both
        /// to this one canvas instance.
        /// </summary>
        protected string CanvasGUID = Guid.NewGuid().ToString();
        /// <summary>
        /// Read only when the item controls are built, so a subclass must set it before
        /// CreateCanvasItemsControl runs; the public constructor calls it before any subclass
        /// constructor body.
        /// </summary>
        protected DepictionControlType canvasType = DepictionControlType.Page;
        /// <summary>
        /// Holds the controls in the order they are created; Visibility, the hit-test switches,
        /// placement and removal all walk this list.
        /// </summary>
        protected List<DepictionBaseItemsControl> canvasItemsControl = new List<DepictionBaseItemsControl>();

        #region internal state

        /// <summary>
        /// Element keys read by ReadXml; while this is non-null the canvas is half restored and
        /// AssertIsReady throws.
        /// </summary>
        private List<string> restoredElements;
        /// <summary>
        /// Keys of elements whose labels were shown when saved; LoadElementsAndLabels checks each
        /// element's key against it.
        /// </summary>
        private List<string> elementsThatNeedLabelsShownOnLoad;

        #endregion

        #region public props
		
        protected DepictionAnnotationItemsControl annotationControl;
        protected DepictionIconItemsControl iconDisplayer;
        protected DepictionImageItemsControl imageDisplayer;
        protected DepictionZOIItemsControl zoiDisplayer;
        protected DepictionLabelsItemsControl labelDisplayer;
        /// <summary>
        /// The one collection that the icon, ZOI and image controls use as ItemsSource, so adding
        /// or removing here is what makes a visual appear or vanish.
        /// </summary>
        protected ThreadSafeObservableCollection<IElement> manuallyAddedElements;
	    
        protected string friendlyName;
        public bool VisualSetupComplete { get; set; }
        #endregion

        #region public methods

        protected Panel parent;
        /// <summary>
        /// Guards against subscribing to the repository event twice.
        /// </summary>
        private bool isAttachedToRepo;

        ///<summary>
        /// No arg constructor needed, called by DataContextObject after deserialization for data association.
        ///</summary>
        protected DepictionCanvas()
        {
            // No item controls or element collection are made here, so CreateCanvasItemsControl
            // must run before anything touches the displayers or manuallyAddedElements.
            friendlyName = "DCanvas";
            VisualSetupComplete = false;
        }


        public DepictionCanvas(string friendlyName)
        {
            this.friendlyName = friendlyName;
            VisualSetupComplete = false;
            // Calls the virtual CreateCanvasItemsControl from the constructor, so an override runs
            // before a subclass constructor body.
            CanvasSetup();
        }

        public Visibility Visibility
        {
            // Setter only; applies the value to every control in the list, so the annotation
            // control is affected only on Page canvases.
            set { foreach (var dbic in canvasItemsControl) { dbic.Visibility = value; } }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
            set
            {
                friendlyName = value;
                NotifyPropertyChanged("FriendlyName");
            }
        }

        public Panel Parent
        {
            get { return parent; }
        }

        public void DisableMouseHits()
        {
            foreach (var dbic in canvasItemsControl) { dbic.IsHitTestVisible = false; }
        }

        public void EnableMouseHits()
        {
            foreach (var dbic in canvasItemsControl) { dbic.IsHitTestVisible = true; }
        }

        protected void CanvasSetup()
        {
            CreateCanvasItemsControl();
        }

        /// <summary>
        /// Re-adds elements and their direct children without duplicates, wires their events and,
        /// for viewable elements whose key was saved as labelled, loads the label into the label
        /// control; grandchildren are not visited, and any element that is not an IElementInternal
        /// makes the cast in the loop throw.
        /// </summary>
        private void LoadElementsAndLabels(IEnumerable<IElement> elements)
        {
            if (elements == null) return;
            foreach (IElementInternal element in elements)
            {
                //If this item is a viewable item and it's label was displayed on load add it to the labelDisplayer
                if ((element as IElementView)!=null && (element as IElementView).LabelElement!=null && elementsThatNeedLabelsShownOnLoad.Contains((element).ElementKey))
                {
                    labelDisplayer.LoadLabelElement((element as IElementView).LabelElement);
                }
                if (!manuallyAddedElements.Contains(element)) manuallyAddedElements.Add(element);
                WireupElementEvents(element);
                foreach (IElementInternal child in element.Children)
                {
                    if (!manuallyAddedElements.Contains(child)) manuallyAddedElements.Add(child);
                    WireupElementEvents(child);
                }
            }
        }

        #region VisualAccess Helpers
		
        /// <summary>
        /// Rebinds the icon, ZOI and image controls to the shared collection and reloads the
        /// elements that were in it through LoadElementsAndLabels, which also wires events;
        /// annotations are bound to the story's own collection, not to manuallyAddedElements.
        /// </summary>
        public void AttachCollectionsToItemsControlsForVisuals()
        {
            ReadOnlyCollection<IElement> loadedElements = manuallyAddedElements.AsReadOnly();
            manuallyAddedElements.Clear();
            iconDisplayer.ItemsSource = manuallyAddedElements;
            zoiDisplayer.ItemsSource = manuallyAddedElements;
            imageDisplayer.ItemsSource = manuallyAddedElements;
        	
            LoadElementsAndLabels(loadedElements);
            if (CommonData.Story != null)
            {
                foreach (AnnotationElement t in CommonData.Story.Annotations)
                {
                    // Each annotation is given the world canvas's current one-pixel width before
                    // the control starts drawing it.
                    t.CurrentOnePixelInWorldCanvasCoordinates = VisualAccess.WorldCanvas.OnePixelWidthInWorldCanvas;
                }
                annotationControl.ItemsSource = CommonData.Story.Annotations;
            }
        }

        /// <summary>
        /// Adds the shared element templates to the world canvas when it exists, builds the item
        /// controls, and creates and binds the collection only when none exists yet; after
        /// RestoreElements the collection is already set, so binding is left to a separate call of
        /// AttachCollectionsToItemsControlsForVisuals.
        /// </summary>
        public virtual void CreateCanvasItemsControl()
        {
            if (VisualAccess.WorldCanvas != null)
            {
                AddMergedResourceDictionaryToWorldCanvas("UnionOfElementTemplates");
            }
            CreateAndSetupElementItemsControls(VisualAccess.WorldCanvas);
            if (manuallyAddedElements == null)
            {
                manuallyAddedElements = new ThreadSafeObservableCollection<IElement>();
                AttachCollectionsToItemsControlsForVisuals();
               
            }
            VisualSetupComplete = true;
        }
        #endregion

        public void AttachToElementRepository()
        {
            if (!isAttachedToRepo)
            {
                // Only DisplayNewElementEvent is heard; each new element goes through
                // ElementRepository_ElementAdded.
                CommonData.Story.ElementRepository.DisplayNewElementEvent += ElementRepository_ElementAdded;
                isAttachedToRepo = true;
            }
        }

        public void DetachFromElementRepository()
        {
            // Unsubscribes without checking the flag; removing a handler that is not attached has
            // no effect in C#.
            CommonData.Story.ElementRepository.DisplayNewElementEvent -= ElementRepository_ElementAdded;
            isAttachedToRepo = false;
        }

        protected static void AddMergedResourceDictionaryToWorldCanvas(string resourceName)
        {
            // For the name UnionOfElementTemplates this gives the pack URI ending in
            // ElementTemplates/UnionOfElementTemplates.xaml inside the Depiction.Resources
            // assembly.
            String resourceUri =
                            "pack://application:,,,/Depiction.Resources;Component/SecondGenResources/ElementTemplates/"
                            + resourceName + ".xaml";

            ResourceDictionary resourceDictionary = new ResourceDictionary()
            {
                Source = new Uri(resourceUri, UriKind.Absolute),
            };
            if (VisualAccess.WorldCanvas != null &&
                !VisualAccess.WorldCanvas.Resources.MergedDictionaries.Contains(resourceDictionary))
            {
                VisualAccess.WorldCanvas.Resources.MergedDictionaries.Add(resourceDictionary);
            }
        }

        public virtual void Delete()
        {
            // Stops hearing new repository elements first, then takes the controls off the panel;
            // the element collection itself is left as it is.
            DetachFromElementRepository();
            RemoveDepictionCanvasFromParent();
        }

        public virtual void RemoveDepictionCanvasFromParent()
        {
            // Removes the controls only when every one of them is non-null and has a parent, and
            // removes them from the panel stored in parent.
            if (CanPlaceThingsOnDisplayer())
                foreach (DepictionBaseItemsControl control in canvasItemsControl) parent.Children.Remove(control);
        }

        public virtual void PlaceDepictionCanvasOnParent(Panel inParent)
        {
            // Adds controls in list order; the first control that already has a parent ends the
            // method, so parent stays unchanged and the double-click handler is not re-attached,
            // though controls earlier in the list were already added.
            foreach (DepictionBaseItemsControl control in canvasItemsControl)
                if (control.Parent == null) inParent.Children.Add(control);
                else return;
            // Removing before adding leaves exactly one subscription however many times the canvas
            // is placed.
            annotationControl.MouseDoubleClick -= EditAnnotation;
            annotationControl.MouseDoubleClick += EditAnnotation;                        
            parent = inParent;
        }

        private void EditAnnotation(object sender, MouseButtonEventArgs e)
        {
            // The double-click is taken from whatever visual was hit, and only runs the edit
            // command when that visual's DataContext is an AnnotationElement.
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            if (source == null) return;
            AnnotationElement element = source.DataContext as AnnotationElement;
            if (element == null) return;
            new VisualModel.Command.AnnotationCommand.EditAnnotationCommand(element, true).ExecuteCommand();
        }

        /// <summary>
        /// Also serves as the handler for each viewable element's LabelShown event; returns false
        /// when no label control exists.
        /// </summary>
        public bool ShowLabel(ILabelElement label, bool showNoMatterWhat)
        {
            if (labelDisplayer != null)
            {
                return labelDisplayer.ShowLabel(label, showNoMatterWhat);
            }
            return false;
        }

        private bool CanPlaceThingsOnDisplayer()
        {
            // Returns true for an empty list, since All is true on no items.
            return canvasItemsControl.All(x => x != null && x.Parent != null);
        }

        public void ClearElements()
        {
            // Clears the collection without unhooking element events.
            manuallyAddedElements.Clear();
        }

        private void CreateAndSetupElementItemsControls(FrameworkElement resourceLocation)
        {
            // Every control gets the same resource source and this canvas as owner.
            iconDisplayer = new DepictionIconItemsControl(resourceLocation, this);
            zoiDisplayer = new DepictionZOIItemsControl(resourceLocation, this);
            imageDisplayer = new DepictionImageItemsControl(resourceLocation, this);
            annotationControl = new DepictionAnnotationItemsControl(resourceLocation, this);
            labelDisplayer = new DepictionLabelsItemsControl(resourceLocation, this);

            // The label control is the one control not set up for drag and drop.
            iconDisplayer.SetControlForDragAndDrop();
            zoiDisplayer.SetControlForDragAndDrop();
            annotationControl.SetControlForDragAndDrop();
            imageDisplayer.SetControlForDragAndDrop();

            canvasItemsControl = new List<DepictionBaseItemsControl>();
            canvasItemsControl.Add(iconDisplayer);
            canvasItemsControl.Add(zoiDisplayer);
            canvasItemsControl.Add(imageDisplayer);
            // Annotations are shown only on Page canvases, although the annotation control is
            // built and hooked for dragging in every case.
            if (canvasType == DepictionControlType.Page)
                canvasItemsControl.Add(annotationControl);
            canvasItemsControl.Add(labelDisplayer);
            foreach (var control in canvasItemsControl)
            {
                control.ParentID = CanvasGUID;
                control.ControlType = canvasType;
            }
        }

        //Only add so that Binding happens
        public void AddElementVisuals(IEnumerable<IElement> elements)
        {
            if (elements == null) return;
            foreach (IElementInternal element in elements)
            {
                if (!manuallyAddedElements.Contains(element))
                    manuallyAddedElements.Add(element);

                foreach (IElementInternal child in element.Children)
                {
                    if (!manuallyAddedElements.Contains(child))
                        manuallyAddedElements.Add(child);
                }
            }
        }

        /// <summary>
        /// Hides each viewable element for this canvas and takes it and its direct children out of
        /// the collection; no events are unhooked, matching AddElementVisuals.
        /// </summary>
        public void RemoveElementVisuals(IEnumerable<IElement> elements)
        {
            if (elements == null) return;
            foreach (IElementInternal element in elements)
            {
                if (element is IElementView)
                {
                    IElementView elementViewer = element as IElementView;
                    elementViewer.Hide(CanvasGUID);
                }
                manuallyAddedElements.Remove(element);

                foreach (IElementInternal child in element.Children)
                {
                    manuallyAddedElements.Remove(child);
                }
            }
        }
        /// <summary>
        /// Adds each element and its direct children once, and wires events on every call even when
        /// an element was already present.
        /// </summary>
        public void AddElements(IEnumerable<IElement> elements)
        {
            if (elements == null) return;
            foreach (IElementInternal element in elements)
            {
                if (!manuallyAddedElements.Contains(element))
                    manuallyAddedElements.Add(element);
                WireupElementEvents(element);
                foreach (IElementInternal child in element.Children)
                {
                    if (!manuallyAddedElements.Contains(child))
                        manuallyAddedElements.Add(child);

                    WireupElementEvents(child);
                }
            }
        }

        /// <summary>
        /// Hides viewable elements for this canvas, then removes each element and its direct
        /// children and unhooks their events.
        /// </summary>
        public void RemoveElements(IEnumerable<IElement> elements)
        {
            if (elements == null) return;
            foreach (IElementInternal element in elements)
            {
                if (element is IElementView)
                {
                    IElementView elementViewer = element as IElementView;
                    elementViewer.Hide(CanvasGUID);
                }
                manuallyAddedElements.Remove(element);
                UnwireupElementEvents(element);
                foreach (IElementInternal child in element.Children)
                {
                    manuallyAddedElements.Remove(child);
                    UnwireupElementEvents(child);
                }
            }
        }

        /// <summary>
        /// Wires up the event handlers on the element
        /// </summary>
        /// <param name="element">the element we're going to listen to events on.</param>
        private void WireupElementEvents(IElement element)
        {
            // Deletion and child changes are how the collection follows an element after it is
            // added; every wiring also marks the story as needing to be saved.
            element.OnDeleted += element_OnDeleted;
            element.ChildAdded += element_ChildAdded;
            element.ChildRemoved += element_ChildRemoved;
            if (CommonData.Story != null) CommonData.Story.NeedSaving = true;

            if (element is IElementView)
            {
                ((IElementView)element).LabelShown += ShowLabel;
            }
        }


        #endregion


        #region IElementDisplayer Members

        /// <summary>
        /// Returns a new list filled from the collection, so callers can enumerate it while the
        /// collection changes; returns an empty list when no collection exists yet.
        /// </summary>
        public ReadOnlyCollection<IElement> GetElements()
        {
            AssertIsReady();
            List<IElement> toReturn = new List<IElement>();
            if (manuallyAddedElements == null)
                return toReturn.AsReadOnly();

            foreach (IElement addedElement in manuallyAddedElements)
                toReturn.Add(addedElement);

            return toReturn.AsReadOnly();
        }

        public bool ContainsElement(IElement element)
        {
            // Does not call AssertIsReady, unlike GetElements.
            return manuallyAddedElements.Contains(element);
        }
        #endregion

        #region Internal Sets/Gets

        private void ElementRepository_ElementAdded(IElement element, SourceType sourceType, string sourceName)
        {
            AssertIsReady();
            // Only quickstart elements that carry image metadata go to a revealer; quickstart
            // elements without it and every other source are added to this canvas.
            if (sourceType.Equals(SourceType.Quickstart) && element.ImageMetaData != null)
            {
                AddQuickstartToRevealer(sourceName, element);
            }
            else
            {
                AddElements(new List<IElement>() { element });
            }
        }

        private void AddQuickstartToRevealer(string sourceName, IElement element)
        {
            // Called off the UI thread, the method re-invokes itself synchronously on the
            // foreground dispatcher, so the revealer collection is only read and changed on that
            // thread.
            if (DepictionAccess.ForegroundThreadDispatcher != null && !DepictionAccess.ForegroundThreadDispatcher.CheckAccess())
            {
                DepictionAccess.ForegroundThreadDispatcher.Invoke(DispatcherPriority.Normal, new Action<string, IElement>(AddQuickstartToRevealer), sourceName, element);
            }
            else
            {
                //Find out if the revealer already exist
                IRevealer matchingRevealer = null;
                // The first revealer whose FriendlyName equals the source name receives further
                // images from that source.
                foreach (IRevealer r in UIAccess.RevealerCollection)
                {
                    if (r.FriendlyName.Equals(sourceName))
                    {
                        matchingRevealer = r;
                        break;
                    }
                }
                if (matchingRevealer == null)
                {
                    //Create the revealer for this quickstart image.
                    VisualModel.Command.RevealerCommand.CreateRevealerCommand command =
                        new VisualModel.Command.RevealerCommand.CreateRevealerCommand(new List<IElement>() { element });
                    // The new revealer is created already holding this element, so only its name
                    // and position are set afterwards.
                    CommandResult result = command.ExecuteCommand();
                    //add it to the revealers 
                    matchingRevealer = (IRevealer)result.ReturnableResult;
                    matchingRevealer.FriendlyName = sourceName;

                    //Move the revealer
                    Point topLeft = VisualAccess.PixelConverter.WorldToGeoCanvas(CommonData.Story.RegionExtent.TopLeft);
                    Point bottomRight =
                        VisualAccess.PixelConverter.WorldToGeoCanvas(
                                new LatitudeLongitude(
                                        (CommonData.Story.RegionExtent.Center.Latitude + CommonData.Story.RegionExtent.TopLeft.Latitude) / 2
                                        ,
                                        (CommonData.Story.RegionExtent.Center.Longitude + CommonData.Story.RegionExtent.TopLeft.Longitude) / 2
                                )
                        );
                    // Steps are 40 percent of the box size; for a box 100 pixels wide the first
                    // try moves it 40 pixels right, and if that spot is taken the next is at 80.
                    double diffY = (bottomRight.Y - topLeft.Y) * .40;
                    double diffX = (bottomRight.X - topLeft.X) * .40;
                    // The loop shifts the box diagonally at least once and keeps shifting while
                    // another revealer's rounded top-left sits at the new position.
                    do
                    {
                        topLeft.X += diffX;
                        bottomRight.X += diffX;
                        topLeft.Y += diffY;
                        bottomRight.Y += diffY;
                    } while (SlotIsUsed(topLeft.X, topLeft.Y, matchingRevealer) == true);
                    // Only the clip region is set; the revealer's size stays that of the
                    // quarter-region box.
                    matchingRevealer.ClipController.ReAdjustClipperRegion(new Rect(topLeft, bottomRight));
                }
                else
                {
                    matchingRevealer.AddElements(new List<IElement>() { element });
                }
            }
        }

        /// <summary>
        /// Rounds both points to whole pixels before comparing, so 40.4 and 39.6 both match 40, and
        /// skips the revealer being placed.
        /// </summary>
        private static bool SlotIsUsed(double x, double y, IRevealer newRevealer)
        {
            x = Math.Round(x);
            y = Math.Round(y);
            foreach (IRevealer r in UIAccess.RevealerCollection)
            {
                Point prevRevealerTopLeft = r.ClipController.Rect.TopLeft;
                prevRevealerTopLeft.X = Math.Round(prevRevealerTopLeft.X);
                prevRevealerTopLeft.Y = Math.Round(prevRevealerTopLeft.Y);
                if (prevRevealerTopLeft.X.Equals(x) && prevRevealerTopLeft.Y.Equals(y) && (r != newRevealer))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unhooks every element's events before clearing, so removed elements no longer call back
        /// into this canvas.
        /// </summary>
        public void RemoveManuallyAddedElements()
        {
            AssertIsReady();
            foreach (var bindableBaseViewer in manuallyAddedElements)
            {
                UnwireupElementEvents(bindableBaseViewer);
            }
            manuallyAddedElements.Clear();
        }

        private void UnwireupElementEvents(IElement element)
        {
            element.OnDeleted -= element_OnDeleted;
            element.ChildAdded -= element_ChildAdded;
            element.ChildRemoved -= element_ChildRemoved;
            if (CommonData.Story != null) CommonData.Story.NeedSaving = true;
            if (element is IElementView)
            {
                ((IElementView)element).LabelShown -= ShowLabel;
            }
        }

        /// <summary>
        /// Unhooks and removes the child only when it is in the collection.
        /// </summary>
        private void element_ChildRemoved(IElement child)
        {
            AssertIsReady();
            if (manuallyAddedElements.Contains(child))
            {
                UnwireupElementEvents(child);
                manuallyAddedElements.Remove(child);
            }
        }

        /// <summary>
        /// Wires and adds the child only when it is not yet in the collection.
        /// </summary>
        private void element_ChildAdded(IElement child)
        {
            AssertIsReady();
            if (!manuallyAddedElements.Contains(child))
            {
                WireupElementEvents(child);
                manuallyAddedElements.Add(child);
            }
        }

        private void element_OnDeleted(IDeleteable deletedObject)
        {
            // Assumes the deleted object is an IElementInternal; the cast throws for any other
            // type.
            IElementInternal element = (IElementInternal)deletedObject;
            manuallyAddedElements.Remove(element);
            UnwireupElementEvents(element);
        }

        /// <summary>
        /// Expects ReadXml to have filled the saved key list; the list is taken and the field
        /// cleared first so AssertIsReady passes afterwards.
        /// </summary>
        public void RestoreElements(IEnumerable<IElement> elements)
        {
            Dictionary<string, IElementInternal> nameToElement = new Dictionary<string, IElementInternal>();
            List<string> restoredElements = this.restoredElements;
            this.restoredElements = null;

            foreach (IElement element in elements)
            {
                IElementInternal elemInternal = (IElementInternal)element;
                // Dictionary.Add throws on a duplicate key, so the given elements must have unique
                // keys.
                nameToElement.Add(elemInternal.ElementKey, elemInternal);
            }

            // A new collection instance is made here, so item controls bound earlier keep the old
            // one until their ItemsSource is set again.
            manuallyAddedElements = new ThreadSafeObservableCollection<IElement>();
            // Saved order is kept, and keys with no matching element are skipped without error.
            foreach (string elementName in restoredElements)
            {
                IElementInternal restoredElement;
                if (nameToElement.TryGetValue(elementName, out restoredElement))
                {
                    manuallyAddedElements.Add(restoredElement);
                    WireupElementEvents(restoredElement);
                }
            }
        }

        private void AssertIsReady()
        {
            // Non-null restoredElements means ReadXml has run but RestoreElements has not.
            if (restoredElements != null) throw new Exception("Cannot access DepictionCanvas after deserialization without first calling method: RestoreElements");
        }

        public void AddAnnotation(IAnnotationElement annotation)
        {
            // Only AnnotationElement instances are added to the story; any other
            // IAnnotationElement is ignored.
            AnnotationElement element = annotation as AnnotationElement;
            if (element != null) CommonData.Story.Annotations.Add(element);
        }

        public void DeleteAnnotation(IAnnotationElement annotation)
        {
            AnnotationElement element = annotation as AnnotationElement;
            if (element != null && CommonData.Story.Annotations.Contains(element))
                CommonData.Story.Annotations.Remove(element);
        }

        public XmlSchema GetSchema()
        {
            // Returning null from GetSchema is the usual IXmlSerializable practice.
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            string ns = "http://depiction.com";
            // Reads in the order WriteXml writes: subclass content, FriendlyName, element keys,
            // then labelled keys; the two must be kept in step.
            reader.ReadStartElement();
            InternalReadXml(reader);
            // Setting the property rather than the field raises the change notification.
            FriendlyName = reader.ReadElementContentAsString("FriendlyName", ns);
            IList<string> elementList =
                    SerializationService.DeserializeItemList<string>("manuallyAddedElements", typeof(string), reader);
            restoredElements = new List<string>(elementList);
            IList<string> elementsToShowLabelsFor =
                        SerializationService.DeserializeItemList<string>("displayedLabels", typeof(string), reader);
            elementsThatNeedLabelsShownOnLoad = new List<string>(elementsToShowLabelsFor);
            // Skips any remaining content up to an end element and then consumes it.
            while (!reader.NodeType.Equals(XmlNodeType.EndElement))
            {
                reader.Read();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            string ns = "http://depiction.com";
            // The outer element is written by the serializer, which is why ReadXml reads a start
            // element that WriteXml never writes.
            InternalWriteXml(writer);
            writer.WriteElementString("FriendlyName", ns, FriendlyName);

            List<string> manuallyAddedElementKeys = new List<string>();
            // Saves keys only, including keys of children that sit in the collection.
            foreach (IElement childElement in manuallyAddedElements) manuallyAddedElementKeys.Add(childElement.ElementKey);

            SerializationService.SerializeItemList("manuallyAddedElements", typeof(string), manuallyAddedElementKeys, writer);

            List<string> labeledElements = new List<string>();
            ThreadSafeObservableCollection<ILabelElement> labelsDisplayed = new ThreadSafeObservableCollection<ILabelElement>();

            if (labelDisplayer != null)
            {
                
                  // Labels are saved only when the label control's ItemsSource is a
                  // ThreadSafeObservableCollection of labels; otherwise the list is written empty.
                  labelsDisplayed= labelDisplayer.ItemsSource as ThreadSafeObservableCollection<ILabelElement>;
                
            }
            if (labelsDisplayed != null)
                foreach (ILabelElement labelElement in labelsDisplayed)
                    labeledElements.Add(labelElement.ParentElementKey);

            SerializationService.SerializeItemList("displayedLabels", typeof(string), labeledElements, writer);
        }
        #endregion

        /// <summary>
        /// Runs before FriendlyName is read, so an override must read exactly what InternalWriteXml
        /// wrote.
        /// </summary>
        protected virtual void InternalReadXml(XmlReader reader)
        {
        }



        /// <summary>
        /// Runs before FriendlyName is written, mirroring InternalReadXml.
        /// </summary>
        protected virtual void InternalWriteXml(XmlWriter writer)
        {
        }
    }
}
