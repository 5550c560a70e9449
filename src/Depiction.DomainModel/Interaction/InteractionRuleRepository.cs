/*
 * The interaction rules a story runs, one per name and author; the router asks it for the rules a
 * publisher's type starts. Saved with the story (and read by the import filters) as the rules' XML.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Depiction.Core;
using Depiction.Core.Interface;

namespace Depiction.DomainModel.Interaction
{
    public class InteractionRuleRepository : IInteractionRuleRepository, IXmlSerializable
    {
        private readonly List<IInteractionRule> rules = new List<IInteractionRule>();
        private readonly object sync = new object();

        public bool AddInteractionRule(IInteractionRule rule)
        {
            return AddInteractionRule(rule, true);
        }

        /// <summary>
        /// Adds the rule unless one with its name and author is there; with runInteractions the
        /// story's elements of its publisher type raise their interactions, so the rule applies at once.
        /// </summary>
        public bool AddInteractionRule(IInteractionRule rule, bool runInteractions)
        {
            lock (sync)
            {
                if (rules.Any(r => r.KeyEquals(rule))) return false;
                rules.Add(rule);
            }
            if (runInteractions && CommonData.Story != null)
                foreach (var publisher in CommonData.Story.ElementRepository.AllElements.Where(e => e.ElementType == rule.Publisher))
                    publisher.UpdateInteractions();
            return true;
        }

        public void RemoveInteractionRule(IInteractionRule rule)
        {
            lock (sync) rules.Remove(rule);
        }

        public void LoadRules(IEnumerable<IInteractionRule> interactionRulesToAdd)
        {
            foreach (var rule in interactionRulesToAdd)
                AddInteractionRule(rule, false);
        }

        public IInteractionRule[] GetInteractionRules(string elementType)
        {
            lock (sync) return rules.Where(r => r.Publisher == elementType).ToArray();
        }

        public ReadOnlyCollection<IInteractionRule> InteractionRules
        {
            get { lock (sync) return rules.ToList().AsReadOnly(); }
        }

        public int Count
        {
            get { lock (sync) return rules.Count; }
        }

        /// <summary>
        /// A copied element type takes part in the rules of the type it was copied from: it is
        /// added to their subscribers, and each rule that type publishes gets a twin it publishes.
        /// </summary>
        public void CopyInteractionRules(string type, string elementType)
        {
            foreach (var rule in InteractionRules)
            {
                if (rule.Subscribers.Contains(type) && !rule.Subscribers.Contains(elementType))
                    rule.Subscribers.Add(elementType);
                if (rule.Publisher != type) continue;
                var copy = new InteractionRule
                               {
                                   Name = string.Format("{0} ({1})", rule.Name, elementType),
                                   Author = rule.Author,
                                   Description = rule.Description,
                                   Publisher = elementType
                               };
                copy.Subscribers.AddRange(rule.Subscribers);
                foreach (var behavior in rule.Behaviors) copy.Behaviors.Add(behavior.Key, behavior.Value);
                foreach (var condition in rule.Conditions) copy.Conditions.Add(condition.Key, condition.Value);
                AddInteractionRule(copy, false);
            }
        }

        public void Clear()
        {
            lock (sync) rules.Clear();
        }

        #region IXmlSerializable Members

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();
            reader.MoveToContent();
            LoadRules(InteractionRule.ReadRules((XElement)XNode.ReadFrom(reader)));
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            InteractionRule.WriteRules(InteractionRules).WriteTo(writer);
        }

        #endregion
    }
}
