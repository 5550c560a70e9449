/*
 * Keeps UI-facing view-model lists in step with the story's registered and unregistered element
 * repositories and with the revealer collection, through one lazily created shared instance.
 * Collection-changed and tag events from those sources feed static handlers, which always reach
 * the lists through Instance; elements that have a parent never get a view model of their own. A
 * reset, or any change action other than add or remove, rebuilds both element lists from the
 * repositories. ResetDepictionElementProvider detaches every handler and drops the instance, so
 * the next Instance read builds fresh lists and subscribes again.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Xml.Serialization;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using Depiction.DomainModel.Pusher;
using Depiction.DomainModel;
using Depiction.VisualModel.Factory;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.ViewModels;
using Depiction.Core.Entity;
using static Depiction.Core.Entity.Tags;
using static Depiction.Core.CommonData;

namespace Depiction.VisualModel.Providers
{
    public class DepictionElementProvider : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Static guard shared across instances so the repository and tag events are subscribed
        /// once; UnAttachEvents clears it again.
        /// </summary>
        private static bool EventsAttached;
        private static DepictionElementProvider instance;

        private ThreadSafeObservableCollection<ElementViewModel> _UnregisteredElementsInDepiction;

        private ThreadSafeObservableCollection<ElementViewModel> _ElementsInDepiction;

        private ThreadSafeObservableCollection<RevealerViewModel> _RevealersInDepiction;
        /// <summary>
        /// Read straight from the repository, so it counts child elements too, unlike
        /// ElementsInDepiction; observers learn of changes through the notification raised in
        /// ElementRepository_CollectionChanged.
        /// </summary>
        public int RegisteredElementCount { get { return Story.ElementRepository.AllElements.Count; } }

        public int UnRegisteredElementCount { get { return Story.UnregisteredElementRepository.AllElements.Count; } }

        public ThreadSafeObservableCollection<ElementViewModel> UnregisteredElementsInDepiction { get => _UnregisteredElementsInDepiction; set => _UnregisteredElementsInDepiction = value; }

        public ThreadSafeObservableCollection<ElementViewModel> ElementsInDepiction { get => _ElementsInDepiction; set => _ElementsInDepiction = value; }

        public ThreadSafeObservableCollection<RevealerViewModel> RevealersInDepiction { get => _RevealersInDepiction; set => _RevealersInDepiction = value; }

        /// <summary>
        /// Private, so the only way to get an object is the Instance property.
        /// </summary>
        DepictionElementProvider()
        {

            SetElementCollections();
            SetRevealerCollection();
        }

        public static void ResetDepictionElementProvider()
        {
            // Handlers must be detached before the instance is dropped, otherwise the static
            // handlers would keep firing and, through Instance, silently create a new provider.
            if (instance != null) instance.UnAttachEvents();
            instance = null;
        }

        public static DepictionElementProvider Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new DepictionElementProvider();
                    // When the guard is already set, events stay as they are and only the lists
                    // built by the constructor are used.
                    if (!EventsAttached)
                    {
                        instance.AttachEvents();
                        // Rebuilds the lists the constructor just filled, now with the handlers
                        // attached.
                        instance.CreateViewModelCollections();
                    }
                }
                return instance;
            }
        }

        public void CreateViewModelCollections()
        {
            SetElementCollections();
            SetRevealerCollection();
        }

        public void AttachEvents()
        {
            if (!EventsAttached)
            {
                Story.ElementRepository.CollectionChanged += ElementRepository_CollectionChanged;
                Story.UnregisteredElementRepository.CollectionChanged += UnregisteredElementRepository_CollectionChanged;

                DomainAccess.VisualData.RevealerCollection.CollectionChanged += RevealerCollection_CollectionChanged;

                // The tag events are added only here and removed in UnAttachEvents; the handlers
                // are static, so the newly built delegates in UnAttachEvents compare equal and do
                // remove them.
                Story.Tags.ElementTagged += new TagEvent(Tags_ElementTagged);
                Story.Tags.ElementUntagged += new TagEvent(Tags_ElementUntagged);
                EventsAttached = true;
            }
        }

        public void UnAttachEvents()
        {
            EventsAttached = false;
            Story.ElementRepository.CollectionChanged -= ElementRepository_CollectionChanged;
            Story.UnregisteredElementRepository.CollectionChanged -= UnregisteredElementRepository_CollectionChanged;
            DomainAccess.VisualData.RevealerCollection.CollectionChanged -= RevealerCollection_CollectionChanged;

            Story.Tags.ElementTagged -= new TagEvent(Tags_ElementTagged);
            Story.Tags.ElementUntagged -= new TagEvent(Tags_ElementUntagged);
        }

        /// <summary>
        /// Only geolocated elements are handled; an element without a view model in
        /// ElementsInDepiction is ignored.
        /// </summary>
        static void Tags_ElementUntagged(string tag, IElement element)
        {
            if (element.IsGeoLocated)
            {
                var panelViewModel = Instance.ElementsInDepiction.FirstOrDefault(t => t.Element.Equals(element));

                if (panelViewModel != null)
                {
                    foreach (var vmTag in panelViewModel.Tags)
                    {
                        if (vmTag.Name.Equals(tag))
                        {
                            // Drops only the first tag with that name; the break right after ends
                            // the loop that enumerates the collection just changed.
                            panelViewModel.Tags.Remove(vmTag);
                            // Removing and re-adding the same view model makes ElementsInDepiction
                            // raise change notifications, so anything bound to the list sees the
                            // new tags even though the item itself was edited in place.
                            Instance.ElementsInDepiction.Remove(panelViewModel);
                            Instance.ElementsInDepiction.Add(panelViewModel);
                            break;
                        }
                    }
                }
            }
        }

        static void Tags_ElementTagged(string tag, IElement element)
        {
            if (element.IsGeoLocated)
            {
                var panelViewModel = Instance.ElementsInDepiction.FirstOrDefault(t => t.Element.Equals(element));

                if (panelViewModel != null)
                {
                    // Adds the tag without checking for an existing one, so tagging twice with the
                    // same name leaves two entries.
                    panelViewModel.Tags.Add(new Tag() { Name = tag });
                    Instance.ElementsInDepiction.Remove(panelViewModel);
                    Instance.ElementsInDepiction.Add(panelViewModel);
                }

            }
        }

        public void SetRevealerCollection()
        {
            // An existing collection is cleared rather than replaced, so anything already holding
            // a reference to it keeps seeing updates.
            if (RevealersInDepiction == null) RevealersInDepiction = new ThreadSafeObservableCollection<RevealerViewModel>();
            else RevealersInDepiction.Clear();
            foreach (var item in DomainAccess.VisualData.RevealerCollection)
            {
                // Revealer view models are built with no tags.
                RevealersInDepiction.Add(new RevealerViewModel() { Revealer = item, Tags = null });
            }
        }

        static void RevealerCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // keep track of elements to be removed for threadsafety reasons from loadstory
            var elementsToBeRemoved = new List<RevealerViewModel>();

            // Only add and remove are handled; a reset or replace of the revealer collection
            // leaves RevealersInDepiction as it is until SetRevealerCollection is called.
            if (e.Action.Equals(NotifyCollectionChangedAction.Add))
            {
                foreach (var item in e.NewItems)
                {
                    var revealer = (IRevealer)item;

                    var vm = new RevealerViewModel() { Revealer = revealer, Tags = null };

                    Instance.RevealersInDepiction.Add(vm);
                }
            }
            else if (e.Action.Equals(NotifyCollectionChangedAction.Remove))
            {
                foreach (var item in e.OldItems)
                {
                    var revealer = (IRevealer)item;

                    // find vm and remove all instances of it
                    foreach (var EIDItem in Instance.RevealersInDepiction)
                    {
                        if (EIDItem.Revealer.Equals(revealer)) elementsToBeRemoved.Add(EIDItem);
                    }
                }
                // remove affected VMs
                foreach (var vm in elementsToBeRemoved)
                {
                    Instance.RevealersInDepiction.Remove(vm);
                }


            }

        }

        static void UnregisteredElementRepository_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Raised for every change, even when the sender check below fails.
            Instance.NotifyPropertyChanged("UnRegisteredElementCount");
            if (sender is ThreadSafeObservableCollection<Depiction.Core.Interface.IElementInternal>)
            {
                // keep track of elements to be removed for threadsafety reasons from loadstory
                var elementsToBeRemoved = new List<ElementViewModel>();

                if (e.Action.Equals(NotifyCollectionChangedAction.Add))
                {
                    foreach (var item in e.NewItems)
                    {
                        var element = (IElementInternal)item;
                        // Child elements are skipped, so only top-level elements get view models.
                        if (element.Parent != null) continue;
                        var vm = ElementViewModelFactory.Instance.GetViewModel(element);

                        Instance.UnregisteredElementsInDepiction.Add(vm);
                    }
                }
                else if (e.Action.Equals(NotifyCollectionChangedAction.Remove))
                {
                    foreach (var item in e.OldItems)
                    {
                        var element = (IElementInternal)item;

                        // find vm and remove all instances of it
                        foreach (var EIDItem in Instance.UnregisteredElementsInDepiction)
                        {
                            // Every view model whose element equals the removed one is collected,
                            // so duplicates are all dropped.
                            if (EIDItem.Element.Equals(element)) elementsToBeRemoved.Add(EIDItem);
                        }
                    }
                    // remove affected VMs
                    foreach (var vm in elementsToBeRemoved)
                    {
                        Instance.UnregisteredElementsInDepiction.Remove(vm);
                    }


                }
                else
                {
                    // this is a request to reset the list so rebuild the list
                    Instance.SetElementCollections();
                }
            }

        }

        /// <summary>
        /// Same flow as the unregistered handler, but for ElementsInDepiction and the registered
        /// repository.
        /// </summary>
        public static void ElementRepository_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Instance.NotifyPropertyChanged("RegisteredElementCount");
            if (sender is ThreadSafeObservableCollection<Depiction.Core.Interface.IElementInternal>)
            {
                // keep track of elements to be removed for threadsafety reasons from loadstory
                var elementsToBeRemoved = new List<ElementViewModel>();

                if (e.Action.Equals(NotifyCollectionChangedAction.Add))
                {
                    foreach (var item in e.NewItems)
                    {
                        var element = (IElementInternal)item;
                        // Child elements are skipped here and in SetElementCollections, keeping
                        // the list to top-level elements.
                        if (element.Parent != null) continue;
                        var vm = ElementViewModelFactory.Instance.GetViewModel(element);

                        Instance.ElementsInDepiction.Add(vm);
                    }
                }
                else if (e.Action.Equals(NotifyCollectionChangedAction.Remove))
                {
                    foreach (var item in e.OldItems)
                    {
                        var element = (IElementInternal)item;
                        foreach (var EIDItem in Instance.ElementsInDepiction)
                        {
                            if (element.Parent != null) continue;
                            if (EIDItem.Element.Equals(element)) elementsToBeRemoved.Add(EIDItem);
                        }
                    }
                    // remove affected VMs
                    foreach (var vm in elementsToBeRemoved)
                    {
                        Instance.ElementsInDepiction.Remove(vm);
                    }


                }
                else
                {
                    // Any action other than add or remove, such as a reset, rebuilds both element
                    // lists from the repositories.
                    Instance.SetElementCollections();
                }
            }
        }
        /// <summary>
        /// Fills both element lists from the current repositories, creating each list on first use
        /// and clearing it afterwards; for example, a repository holding three elements of which
        /// one has a parent yields two view models. Each view model comes from
        /// ElementViewModelFactory.
        /// </summary>
        public void SetElementCollections()

        {
            if (ElementsInDepiction == null) ElementsInDepiction = new ThreadSafeObservableCollection<ElementViewModel>();
            else ElementsInDepiction.Clear();

            foreach (var element in Story.ElementRepository.AllElements)
            {
                if (element.Parent != null) continue;
                ElementsInDepiction.Add(ElementViewModelFactory.Instance.GetViewModel(element));
            }

            if (UnregisteredElementsInDepiction == null) UnregisteredElementsInDepiction = new ThreadSafeObservableCollection<ElementViewModel>();
            else UnregisteredElementsInDepiction.Clear();



            // The unregistered list follows the same rule: created if null, otherwise cleared,
            // then filled with top-level elements only.
            foreach (var element in Story.UnregisteredElementRepository.AllElements)
            {
                if (element.Parent != null) continue;
                UnregisteredElementsInDepiction.Add(ElementViewModelFactory.Instance.GetViewModel(element));
            }
        }
    }
}
