/*
 * The interaction graph: which rule has fired from which publisher element to which subscriber.
 * Saved by element keys and rule name; after a load RestoreElements joins the keys to the story's
 * elements again.
 *
 *   <ElementTupleList xmlns="http://www.mapstory.example">
 *     <tuple rule="..." publisher="key" subscriber="key" />
 *   </ElementTupleList>
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using Depiction.Core.Interface;

namespace Depiction.DomainModel.Interaction
{
    public class ElementTupleList : IXmlSerializable
    {
        public class ElementTuple
        {
            public string RuleName { get; set; }
            public string PublisherKey { get; set; }
            public string SubscriberKey { get; set; }
            public IElementInternal Publisher { get; set; }
            public IElementInternal Subscriber { get; set; }
        }

        private readonly List<ElementTuple> tuples = new List<ElementTuple>();

        public ElementTuple[] Tuples
        {
            get { lock (tuples) return tuples.ToArray(); }
        }

        /// <summary>
        /// Records that the rule fired from the publisher to the subscriber, once per three.
        /// </summary>
        public void Add(string ruleName, IElementInternal publisher, IElementInternal subscriber)
        {
            lock (tuples)
            {
                if (tuples.Any(t => t.RuleName == ruleName && t.PublisherKey == publisher.ElementKey && t.SubscriberKey == subscriber.ElementKey))
                    return;
                tuples.Add(new ElementTuple { RuleName = ruleName, PublisherKey = publisher.ElementKey, SubscriberKey = subscriber.ElementKey, Publisher = publisher, Subscriber = subscriber });
            }
        }

        /// <summary>
        /// Joins the saved keys to the elements; a tuple whose element is no longer there goes.
        /// </summary>
        public void RestoreElements(IEnumerable<IElementInternal> elements)
        {
            var byKey = new Dictionary<string, IElementInternal>();
            foreach (var element in elements)
                byKey[element.ElementKey] = element;
            lock (tuples)
            {
                foreach (var tuple in tuples)
                {
                    IElementInternal found;
                    tuple.Publisher = byKey.TryGetValue(tuple.PublisherKey, out found) ? found : null;
                    tuple.Subscriber = byKey.TryGetValue(tuple.SubscriberKey, out found) ? found : null;
                }
                tuples.RemoveAll(t => t.Publisher == null || t.Subscriber == null);
            }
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
            while (reader.NodeType == XmlNodeType.Element)
            {
                tuples.Add(new ElementTuple
                               {
                                   RuleName = reader.GetAttribute("rule"),
                                   PublisherKey = reader.GetAttribute("publisher"),
                                   SubscriberKey = reader.GetAttribute("subscriber")
                               });
                reader.Skip();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (var tuple in Tuples)
            {
                writer.WriteStartElement("tuple");
                writer.WriteAttributeString("rule", tuple.RuleName);
                writer.WriteAttributeString("publisher", tuple.PublisherKey);
                writer.WriteAttributeString("subscriber", tuple.SubscriberKey);
                writer.WriteEndElement();
            }
        }
    }
}
