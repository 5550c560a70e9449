/*
 * An interaction rule: when an element of the publisher type changes, every element of the
 * subscriber types passing all the rule's conditions is handed to each of its behaviours. Rules
 * are kept as XML:
 *
 *   <interactionRules xmlns="http://geodata.example">
 *     <interactionRule name="..." author="..." description="..." publisher="Depiction.Plugin.Elevation">
 *       <subscriber>Depiction.Plugin.Flood</subscriber>
 *       <condition name="IntersectionCondition" />
 *       <behavior name="SimpleFlood">
 *         <parameter type="Publisher">.Terrain</parameter>
 *         <parameter type="Subscriber">.FloodHeight</parameter>
 *       </behavior>
 *     </interactionRule>
 *   </interactionRules>
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;
using Depiction.Core.Interface;
using Depiction.DomainModel.Repository;

namespace Depiction.DomainModel.Interaction
{
    /// <summary>
    /// Conditions and Behaviors each map an add-in name to its parameters in file order. Because a
    /// name is a dictionary key, a rule holds each condition or behaviour name at most once; when
    /// the XML repeats a name, the last one read replaces the earlier one.
    /// </summary>
    public class InteractionRule : IInteractionRule
    {
        /// <summary>
        /// Every element name that is read or written is qualified by this namespace, so elements
        /// in any other namespace are not matched and are skipped without error. Attribute names
        /// are left unqualified.
        /// </summary>
        private static readonly XNamespace ns = Constants.DepictionXmlNameSpace;

        /// <summary>
        /// The collections are created here and have private setters, so ReadRule and
        /// CopyInteractionRules fill them in place and never replace them.
        /// </summary>
        public InteractionRule()
        {
            Subscribers = new List<string>();
            Behaviors = new Dictionary<string, IElementFileParameter[]>();
            Conditions = new Dictionary<string, IElementFileParameter[]>();
        }

        /// <summary>
        /// The element type that triggers the rule, compared by exact string equality with
        /// ElementType. ReadRule rejects a null or empty value, and WriteRule needs it set, because
        /// an XAttribute cannot take a null value.
        /// </summary>
        public string Publisher { get; set; }
        public List<string> Subscribers { get; private set; }
        public Dictionary<string, IElementFileParameter[]> Behaviors { get; private set; }
        public Dictionary<string, IElementFileParameter[]> Conditions { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }

        /// <summary>
        /// Runs the behaviours on the subscriber when every condition holds; a subscriber a
        /// behaviour changed raises its own interactions.
        /// </summary>
        public void ExecuteRule(IElementInternal publisher, IElementInternal subscriber)
        {
            // Conditions are tried in dictionary order. The first one that fails returns before
            // any behaviour runs, so a rule with no conditions always runs its behaviours.
            foreach (var condition in Conditions)
            {
                // An exception from the lookup or from Evaluate leaves this method; Router.Publish
                // catches and logs it.
                var conditionAddin = AddinRepository.GetCondition(condition.Key);
                if (!conditionAddin.Evaluate(publisher, subscriber, Inputs(condition.Value, conditionAddin.Parameters, publisher, subscriber)))
                    return;
            }
            // changed is updated with the non-short-circuit |=, so every behaviour still runs
            // after one has reported a change. For example, if behaviour A returns false and B
            // returns true, changed ends as true.
            var changed = false;
            foreach (var behavior in Behaviors)
            {
                var behaviorAddin = AddinRepository.GetBehavior(behavior.Key);
                changed |= behaviorAddin.DoBehavior(subscriber, Inputs(behavior.Value, behaviorAddin.Parameters, publisher, subscriber)).SubscriberHasChanged;
            }
            // UpdateInteractions is called once, after all behaviours have run, however many of
            // them changed the subscriber.
            if (changed) subscriber.UpdateInteractions();
        }

        /// <summary>
        /// The inputs of a behaviour or condition: each query read on the publisher or subscriber,
        /// or a Value's text converted to the type of the add-in's parameter in its place.
        /// </summary>
        private static object[] Inputs(IEnumerable<IElementFileParameter> parameters, ParameterInfo[] parameterInfos, IElement publisher, IElement subscriber)
        {
            // The index i is the parameter's position in the file list and is matched with
            // parameterInfos[i]. For example, [Publisher ".Terrain", Value "2.5"] with two
            // ParameterInfos gives [the query result on the publisher, ChangeType("2.5", second
            // parameter type)]. When parameterInfos is null or too short, a Value is passed on as
            // the raw string. Any type other than Value or Publisher queries the subscriber.
            return parameters.Select((p, i) => p.Type != ElementFileParameterType.Value
                                                   ? ActionRunner.ResolveQuery(p.Type == ElementFileParameterType.Publisher ? publisher : subscriber, p.ElementQuery)
                                                   : parameterInfos != null && i < parameterInfos.Length
                                                         ? DepictionTypeConverter.ChangeType(p.ElementQuery, parameterInfos[i].ParameterType)
                                                         : p.ElementQuery).ToArray();
        }

        /// <summary>
        /// Same name and author: the same rule, perhaps in another version.
        /// </summary>
        public bool KeyEquals(IInteractionRule other)
        {
            // The comparison is case-sensitive. A rule with a null name and author matches another
            // rule with null name and author, but not one with "" for both, which is what a saved
            // and reloaded copy holds.
            return other != null && other.Name == Name && other.Author == Author;
        }

        /// <summary>
        /// Same publisher, subscribers, conditions and behaviours with the same inputs.
        /// </summary>
        public bool FunctionallyEquals(IInteractionRule other)
        {
            // Subscribers are compared as sets, so ["A","B","A"] equals ["B","A"]. Name, Author
            // and Description are not compared.
            return other != null && other.Publisher == Publisher
                   && new HashSet<string>(other.Subscribers).SetEquals(Subscribers)
                   && SameActions(other.Behaviors, Behaviors) && SameActions(other.Conditions, Conditions);
        }

        private static bool SameActions(Dictionary<string, IElementFileParameter[]> a, Dictionary<string, IElementFileParameter[]> b)
        {
            // Equal counts, plus every key of a being found in b, means the key sets are equal
            // whatever their order. Each key's parameters must then match one by one, in order,
            // using each parameter's Equals.
            return a.Count == b.Count && a.All(pair => b.ContainsKey(pair.Key) && b[pair.Key].SequenceEqual(pair.Value));
        }

        #region XML

        public static IList<IInteractionRule> LoadRulesFromXmlFile(string fileName)
        {
            // Errors from loading or parsing the file propagate to the caller.
            return ReadRules(XDocument.Load(fileName).Root);
        }

        public static IList<IInteractionRule> ReadRules(XElement root)
        {
            // The root must be exactly interactionRules in the namespace. A root with no
            // interactionRule children gives an empty list.
            if (root == null || root.Name != ns + "interactionRules")
                throw new FormatException("Interaction rules start with <interactionRules xmlns=\"" + ns + "\">");
            // ToList reads every rule now, so a FormatException from any one rule fails the whole
            // load and returns no partial list.
            return root.Elements(ns + "interactionRule").Select(ReadRule).ToList();
        }

        private static IInteractionRule ReadRule(XElement element)
        {
            // Casting a missing attribute to string gives null, so a missing name, author or
            // description stays null.
            var rule = new InteractionRule
                           {
                               Name = (string)element.Attribute("name"),
                               Author = (string)element.Attribute("author"),
                               Description = (string)element.Attribute("description"),
                               Publisher = (string)element.Attribute("publisher")
                           };
            if (string.IsNullOrEmpty(rule.Publisher))
                throw new FormatException(string.Format("The interaction rule \"{0}\" names no publisher", rule.Name));
            // Each subscriber's text is trimmed; an empty subscriber element adds an empty string.
            rule.Subscribers.AddRange(element.Elements(ns + "subscriber").Select(s => s.Value.Trim()));
            ReadActions(element, "condition", rule.Conditions);
            ReadActions(element, "behavior", rule.Behaviors);
            return rule;
        }

        private static void ReadActions(XElement rule, string elementName, Dictionary<string, IElementFileParameter[]> actions)
        {
            // The dictionary indexer is used, so a later action with the same name overwrites an
            // earlier one instead of throwing.
            foreach (var action in rule.Elements(ns + elementName))
                actions[(string)action.Attribute("name")] = action.Elements(ns + "parameter").Select(p => (IElementFileParameter)new ElementFileParameter
                    {
                        // The query text is trimmed. A missing type attribute means Subscriber.
                        // Enum.Parse is case-sensitive here, so type="publisher" throws
                        // ArgumentException rather than FormatException.
                        ElementQuery = p.Value.Trim(),
                        Type = (ElementFileParameterType)Enum.Parse(typeof(ElementFileParameterType), (string)p.Attribute("type") ?? "Subscriber")
                    }).ToArray();
        }

        public static void SaveRulesToXmlFile(IEnumerable<IInteractionRule> rules, string fileName)
        {
            // An existing file at fileName is overwritten.
            new XDocument(WriteRules(rules)).Save(fileName);
        }

        public static XElement WriteRules(IEnumerable<IInteractionRule> rules)
        {
            return new XElement(ns + "interactionRules", rules.Select(WriteRule));
        }

        private static XElement WriteRule(IInteractionRule rule)
        {
            // A null Name, Author or Description is written as an empty attribute and reads back
            // as "", not null, which changes the result of KeyEquals against the unsaved rule.
            return new XElement(ns + "interactionRule",
                                new XAttribute("name", rule.Name ?? string.Empty),
                                new XAttribute("author", rule.Author ?? string.Empty),
                                new XAttribute("description", rule.Description ?? string.Empty),
                                new XAttribute("publisher", rule.Publisher),
                                rule.Subscribers.Select(s => new XElement(ns + "subscriber", s)),
                                WriteActions("condition", rule.Conditions),
                                WriteActions("behavior", rule.Behaviors));
        }

        /// <summary>
        /// The parameter type is written by its enum name, which ReadActions parses back. An action
        /// with no parameters is written as an element carrying only its name.
        /// </summary>
        private static IEnumerable<XElement> WriteActions(string elementName, Dictionary<string, IElementFileParameter[]> actions)
        {
            return actions.Select(a => new XElement(ns + elementName, new XAttribute("name", a.Key),
                                                    a.Value.Select(p => new XElement(ns + "parameter", new XAttribute("type", p.Type), p.ElementQuery))));
        }

        #endregion
    }
}
