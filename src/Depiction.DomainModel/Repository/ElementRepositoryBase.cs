/*
 * Element bookkeeping shared by the story's repositories: the elements in the order they came, the
 * tags that record where each came from, collection-change events that can be held back while a
 * batch is added, and removal of elements that are deleted. Saved with the story as its elements
 * (each under its type name) and their tags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.Core.Service;

namespace Depiction.DomainModel.Repository
{
    public abstract class ElementRepositoryBase : IElementRepository, IXmlSerializable
    {
        // Listeners such as the element lists of the view are told of changes with this collection as the sender.
        private readonly ThreadSafeObservableCollection<IElementInternal> elements = new ThreadSafeObservableCollection<IElementInternal>();
        private readonly object sync = new object();
        private Tags tags = new Tags();
        private int notificationsDisabled;
        private bool changedWhileDisabled;

        /// <summary>
        /// The tag that marks the elements one source brought into the story.
        /// </summary>
        public static string CreateSourceTag(string sourceName, SourceType sourceType)
        {
            return string.Format("Source:{0}:{1}", sourceType, sourceName);
        }

        public ReadOnlyCollection<IElementInternal> AllElements
        {
            get { lock (sync) return elements.ToList().AsReadOnly(); }
        }

        public Tags Tags { get { return tags; } }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event PropertyChangedEventHandler PropertyChanged;
        public event DisplayNewElementDelegate DisplayNewElementEvent;

        public void Add(IElement element, string sourceName, SourceType sourceType)
        {
            Add(element, sourceName, sourceType, true);
        }

        /// <summary>
        /// Adds the element, tags it with its source and the tags its type declares (the "Tags"
        /// property), and with autoAdd asks the displayers to show it.
        /// </summary>
        public void Add(IElement element, string sourceName, SourceType sourceType, bool autoAdd)
        {
            var elementInternal = (IElementInternal)element;
            bool added = false;
            ChangeElements(() =>
            {
                if (elements.Contains(elementInternal)) return;
                elements.Add(elementInternal);
                added = true;
            });
            if (!added) return;
            elementInternal.OnDeleted += ElementDeleted;
            if (!string.IsNullOrEmpty(sourceName))
                tags.TagElement(element, CreateSourceTag(sourceName, sourceType));
            foreach (var tag in TypeTags(element))
                tags.TagElement(element, tag);

            FireCollectionChangedEvent(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, element));
            if (autoAdd && DisplayNewElementEvent != null)
                DisplayNewElementEvent(element, sourceType, sourceName);
        }

        private static IEnumerable<string> TypeTags(IElement element)
        {
            var tagProperty = element.GetProperty("Tags");
            var tagText = tagProperty == null ? null : tagProperty.Value as string;
            return string.IsNullOrEmpty(tagText) ? new string[0] : tagText.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0);
        }

        public void AddElementList(List<IElement> elementList, string sourceName, SourceType sourceType, bool autoAdd)
        {
            DisableNotifications();
            try
            {
                foreach (var element in elementList)
                    Add(element, sourceName, sourceType, autoAdd);
            }
            finally
            {
                EnableNotifications();
            }
        }

        /// <summary>
        /// Takes the element out of this repository and drops its tags; the element itself lives on.
        /// </summary>
        public void DeleteElement(IElement element)
        {
            var elementInternal = element as IElementInternal;
            bool removed = false;
            ChangeElements(() => removed = elementInternal != null && elements.Remove(elementInternal));
            if (!removed) return;
            elementInternal.OnDeleted -= ElementDeleted;
            foreach (var tag in tags.GetTagsByElement(element))
                tags.UntagElement(element, tag);
            FireCollectionChangedEvent(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, element));
        }

        private void ElementDeleted(IDeleteable deletedObject)
        {
            DeleteElement(deletedObject as IElement);
        }

        public List<IElement> GetAllElementsAndChildren()
        {
            var all = new List<IElement>();
            foreach (var element in AllElements)
                AddWithChildren(element, all);
            return all;
        }

        private static void AddWithChildren(IElement element, List<IElement> all)
        {
            all.Add(element);
            foreach (var child in element.Children)
                AddWithChildren(child, all);
        }

        public void Clear()
        {
            IElementInternal[] removed = null;
            ChangeElements(() =>
            {
                removed = elements.ToArray();
                elements.Clear();
            });
            foreach (var element in removed)
                element.OnDeleted -= ElementDeleted;
            tags.Clear();
            FireCollectionChangedEvent(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Changes the element list under the lock, on the foreground thread when there is one: the
        /// list's changes wait for that thread, so no other thread holds the lock while they wait.
        /// </summary>
        private void ChangeElements(Action change)
        {
            if (!ThreadSafeObservableCollection<IElementInternal>.RanOnForegroundThread(() => ChangeElements(change)))
                lock (sync) change();
        }

        public void DisableNotifications()
        {
            lock (sync) notificationsDisabled++;
        }

        /// <summary>
        /// Ends one DisableNotifications; when the last one ends and something changed meanwhile,
        /// listeners get one Reset.
        /// </summary>
        public void EnableNotifications()
        {
            bool reset;
            lock (sync)
            {
                if (notificationsDisabled > 0) notificationsDisabled--;
                reset = notificationsDisabled == 0 && changedWhileDisabled;
                if (reset) changedWhileDisabled = false;
            }
            if (reset) FireCollectionChangedEvent(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public void FireCollectionChangedEvent(NotifyCollectionChangedEventArgs args)
        {
            lock (sync)
            {
                if (notificationsDisabled > 0)
                {
                    changedWhileDisabled = true;
                    return;
                }
            }
            if (CollectionChanged != null) CollectionChanged(elements, args);
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs("AllElements"));
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty) return;
            reader.MoveToContent();
            var loaded = SerializationService.DeserializeHeterogeneousItemList<IElementInternal>("elements", "element", reader);
            ChangeElements(() =>
            {
                foreach (var element in loaded) elements.Add(element);
            });
            foreach (var element in loaded)
                element.OnDeleted += ElementDeleted;
            reader.MoveToContent();
            tags = SerializationService.Deserialize<Tags>("tags", reader);
            tags.RestoreElements(GetAllElementsAndChildren().Cast<IElementInternal>());
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            SerializationService.SerializeHeterogeneousItemList("elements", "element", AllElements, writer);
            SerializationService.Serialize("tags", tags, writer);
        }
    }
}
