/*
 * Holds a story's elements behind a read-only view and raises collection and property change
 * notifications. Elements are added singly or as a list, each tagged with a source name and
 * SourceType, with an autoAdd flag on some overloads. FireCollectionChangedEvent lets callers
 * raise a collection change themselves.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.Core.Entity;

namespace Depiction.Core.Interface
{
    /// <summary>
    /// Signature for DisplayNewElementEvent handlers, given the element plus its source type and
    /// name.
    /// </summary>
    public delegate void DisplayNewElementDelegate(IElement element, SourceType sourceType, string sourceName);

    public interface IElementRepository : INotifyCollectionChanged, INotifyPropertyChanged
    {
        ReadOnlyCollection<IElementInternal> AllElements { get; }

        void AddElementList(List<IElement> elements, string sourceName, SourceType sourceType, bool autoAdd);
        void Add(IElement element, string sourceName, SourceType sourceType);
        void Add(IElement element, string sourceName, SourceType sourceType, bool autoAdd);
        void DeleteElement(IElement element);
        List<IElement> GetAllElementsAndChildren();
        void Clear();
        void FireCollectionChangedEvent(NotifyCollectionChangedEventArgs args);
        Tags Tags { get; }
        event DisplayNewElementDelegate DisplayNewElementEvent;

        // This is used during processing of data retrieval
        void DisableNotifications();
        /// <summary>
        /// Counterpart of DisableNotifications.
        /// </summary>
        void EnableNotifications();
    }
}
