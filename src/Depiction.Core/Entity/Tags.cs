/*
 * Maps each tag string to a thread-safe observable list of elements, so one element can carry
 * several tags and one tag can hold several elements. Tagging subscribes to the element's
 * deletion, so a deleted element is untagged from every tag that holds it. Tagged and untagged
 * events are marshalled to the foreground dispatcher when raised from another thread. XML
 * serialization writes element-key/tag pairs. After those pairs are read back, RestoreElements
 * must be called with the live elements before the members that call AssertIsReady will work,
 * because AssertIsReady throws until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Xml;
using Depiction.Core.Utility;
using Depiction.API;

namespace Depiction.Core.Entity
{
	[Serializable()]
	public class Tags : IXmlSerializable
	{
		public delegate void TagEvent(string tag, IElement element);
		public event TagEvent ElementTagged;
		public event TagEvent ElementUntagged;

		/// <summary>
		/// A tag stays in the dictionary only while its list is non-empty, because UntagElement
		/// removes the tag when its last element goes.
		/// </summary>
		private readonly ThreadSafeDictionary<string, ThreadSafeObservableCollection<IElement>> tags = new ThreadSafeDictionary<string, ThreadSafeObservableCollection<IElement>>();
		public int Count
		{
			get
			{
				return tags.Count;
			}
		}

		public IList<KeyValuePair<string, ThreadSafeObservableCollection<IElement>>> AllTags
		{
			get
			{ 
				AssertIsReady();
				return tags.ToList();
			}
		}

		public void TagElement(IElement element, string tag)
		{
			AssertIsReady();
			ThreadSafeObservableCollection<IElement> elements;
			// A new tag creates its list holding the element. An existing tag ignores an element
			// it already has, so no duplicate event or deletion subscription is added.
			if (!tags.TryGetValue(tag, out elements))
			{
				elements = new ThreadSafeObservableCollection<IElement>();
				elements.Add(element);

				tags.Add(tag, elements);
				RaiseElementTagged(tag, element);
				element.OnDeleted += element_OnDeleted;
				return;
			}

			if (!elements.Contains(element))
			{
				elements.Add(element);
				RaiseElementTagged(tag, element);
				element.OnDeleted += element_OnDeleted;
			}
		}

		void element_OnDeleted(IDeleteable deletedElement)
		{
			var element = deletedElement as IElementInternal;
			if (element == null) return;

			element.OnDeleted -= element_OnDeleted;

			// Keys are copied into an array before untagging, because UntagElement can remove
			// entries from the dictionary being enumerated.
			var keysToUntag = tags.Where(t=>t.Value.Contains(element)).Select(t => t.Key);
			foreach(var key in keysToUntag.ToArray())
				UntagElement(element, key);
		}

		public ReadOnlyCollection<IElement> GetElementsByTag(string tag)
		{
			AssertIsReady();
			ThreadSafeObservableCollection<IElement> elements;
			if (!tags.TryGetValue(tag, out elements))
				return new List<IElement>().AsReadOnly();
			return elements.AsReadOnly();
		}

		public void UntagElement(IElement element, string tag)
		{
			AssertIsReady();
			ThreadSafeObservableCollection<IElement> elements;
			if (!tags.TryGetValue(tag, out elements))
				return;

			// ElementUntagged is raised whenever the tag exists, whether or not the element was in
			// its list.
			elements.Remove(element);
			if (elements.Count == 0)
				tags.Remove(tag);

			RaiseElementUntagged(tag, element);
		}

		public IElement GetFirstElementByTag(string tag)
		{
			AssertIsReady();
			ThreadSafeObservableCollection<IElement> elements;
			return tags.TryGetValue(tag, out elements) && elements.Count > 0 ? elements[0] : null;
		}

		public void Clear()
		{
			tags.Clear();
		}

		private void AssertIsReady()
		{
			// restoredTags is non-null only in the span between ReadXml and RestoreElements.
			if (restoredTags != null)
				throw new Exception("Cannot access tags after deserialization without first calling method: RestoreElements");
		}
		
		List<KeyValuePair<string, string>> restoredTags;
		public void RestoreElements(IEnumerable<IElementInternal> elements)
		{
			var elementLookup = new Dictionary<string, IElementInternal>();
			var tagList = restoredTags;
			// Clearing restoredTags before tagging lets the TagElement calls below pass
			// AssertIsReady.
			restoredTags = null;

			// Two elements with the same ElementKey make this Add throw.
			foreach (var el in elements)
				elementLookup.Add(el.ElementKey, el);

			tags.Clear();
			foreach(var kvp in tagList)
			{
				IElementInternal element;
				// Pairs whose element key is not among the given elements are dropped.
				if (elementLookup.TryGetValue(kvp.Key, out element))
					TagElement(element, kvp.Value);
			}
		}
		
		public IList<string> GetTagsByElement(IElement element)
		{
			AssertIsReady();
			var tagList = new List<string>();
			foreach(var kvp in tags)
				if (kvp.Value.Contains(element)) 
					tagList.Add(kvp.Key);
			return tagList;
		}

		#region IXmlSerializable Members

		public XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(XmlReader reader)
		{
			reader.ReadStartElement();
			
			// Each pair holds the element key first and the tag second, matching what WriteXml
			// produces.
			restoredTags = SerializationService.Deserialize<List<KeyValuePair<string, string>>>("restoredTags", reader);

			reader.ReadEndElement();
		}

		public void WriteXml(XmlWriter writer)
		{
			var allTags = new List<KeyValuePair<string, string>>();
			foreach (var tagKey in tags.Keys)
				foreach(var element in tags[tagKey])
					allTags.Add(new KeyValuePair<string, string>(element.ElementKey, tagKey));
			SerializationService.Serialize("restoredTags", allTags, writer);
		}

		#endregion

		void RaiseElementTagged(string tag, IElement element)
		{
			// With no dispatcher set, or when already on its thread, the event is raised directly.
			// Otherwise it is queued asynchronously, and this call returns before handlers run.
			if (DepictionAccess.ForegroundThreadDispatcher != null && !DepictionAccess.ForegroundThreadDispatcher.CheckAccess())
			{
				DepictionAccess.ForegroundThreadDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<string, IElement>(RaiseElementTagged), tag, element);
				return;
			}
			if (ElementTagged != null)
				ElementTagged(tag, element);
		}

		void RaiseElementUntagged(string tag, IElement element)
		{
			if (DepictionAccess.ForegroundThreadDispatcher != null && !DepictionAccess.ForegroundThreadDispatcher.CheckAccess())
			{
				DepictionAccess.ForegroundThreadDispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action<string, IElement>(RaiseElementUntagged), tag, element);
				return;
			}
			if (ElementUntagged != null)
				ElementUntagged(tag, element);
		}
	}
}
