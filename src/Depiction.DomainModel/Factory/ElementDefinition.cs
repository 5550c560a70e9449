/*
 * An element type as a .dml file holds it: the type's name and display name, its properties (name,
 * type, value as invariant text, flags, validation rules, post-set actions) and its action lists.
 *
 *   <elementDefinition xmlns="http://geodata.example" version="1.0.0" elementType="..." displayName="...">
 *     <property name="Radius" displayName="Radius" type="Depiction.API.ValueObject.Distance, Depiction.API"
 *               value="50 m" visible="true" editable="true" deletable="false" hoverText="false" deleteIfEditZoi="true">
 *       <validationRule type="Depiction.API.Rule.DataTypeValidationRule, Depiction.API">...rule's own XML...</validationRule>
 *       <postSetAction name="CreateShape"><parameter>.Radius</parameter></postSetAction>
 *     </property>
 *     <createAction|clickAction|deleteAction|generateZoiAction name="..."><parameter>...</parameter></...>
 *   </elementDefinition>
 *
 * An action's parameters are element queries, in the order of the behaviour's parameters: "." is
 * the element itself, ".Name" a property of it, "#Tag" the first element of the story with that
 * tag and "#Tag.Name" a property of that element.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.Core.Entity;
using Depiction.Core.Service;

namespace Depiction.DomainModel.Factory
{
    /// <summary>
    /// Holds one element type in memory, either read from XML by Read or built by callers, and
    /// writes it back with ToXml in the same layout Read accepts. Property flags that are absent on
    /// reading take defaults: visible and editable true, deletable, hoverText and deleteIfEditZoi
    /// false.
    /// </summary>
    public class ElementDefinition
    {
        public const string FileExtension = ".dml";
        public const string DefinitionVersion = "1.0.0";
        /// <summary>
        /// Every element name is read and written in this namespace, so elements in another
        /// namespace are skipped by Elements(ns + ...) and never read.
        /// </summary>
        private static readonly XNamespace ns = Constants.DepictionXmlNameSpace;

        /// <summary>
        /// The property list and the four action dictionaries start empty; their setters are
        /// private, but Read and CreateDefinition fill their contents.
        /// </summary>
        public ElementDefinition(string elementType, string typeDisplayName)
        {
            ElementType = elementType;
            TypeDisplayName = typeDisplayName;
            Properties = new List<Property>();
            CreateActions = new Dictionary<string, string[]>();
            ClickActions = new Dictionary<string, string[]>();
            DeleteActions = new Dictionary<string, string[]>();
            GenerateZoiActions = new Dictionary<string, string[]>();
        }

        public string ElementType { get; private set; }
        public string TypeDisplayName { get; private set; }
        public List<Property> Properties { get; private set; }
        /// <summary>
        /// Each dictionary is keyed by action name and holds that action's parameter queries in
        /// order; a name read twice keeps its last parameters.
        /// </summary>
        public Dictionary<string, string[]> CreateActions { get; private set; }
        public Dictionary<string, string[]> ClickActions { get; private set; }
        public Dictionary<string, string[]> DeleteActions { get; private set; }
        public Dictionary<string, string[]> GenerateZoiActions { get; private set; }

        /// <summary>
        /// Pairs each XML element name with its dictionary, so Read and ToXml walk the four lists
        /// in the same order: create, click, delete, then generateZoi.
        /// </summary>
        private IEnumerable<KeyValuePair<string, Dictionary<string, string[]>>> ActionLists()
        {
            yield return new KeyValuePair<string, Dictionary<string, string[]>>("createAction", CreateActions);
            yield return new KeyValuePair<string, Dictionary<string, string[]>>("clickAction", ClickActions);
            yield return new KeyValuePair<string, Dictionary<string, string[]>>("deleteAction", DeleteActions);
            yield return new KeyValuePair<string, Dictionary<string, string[]>>("generateZoiAction", GenerateZoiActions);
        }

        #region Reading

        public static ElementDefinition Load(string path)
        {
            // Errors from XDocument.Load, such as a missing file or malformed XML, reach the
            // caller unchanged.
            return Read(XDocument.Load(path).Root);
        }

        public static ElementDefinition Read(XElement root)
        {
            // A null root, or a root with another name or namespace, is rejected; the version
            // attribute is not checked.
            if (root == null || root.Name != ns + "elementDefinition")
                throw new FormatException("An element definition starts with <elementDefinition xmlns=\"" + ns + "\">");
            // Only a missing displayName falls back to elementType; an empty displayName is kept
            // as it is. A missing or empty elementType throws.
            var definition = new ElementDefinition(Required(root, "elementType"), (string)root.Attribute("displayName") ?? Required(root, "elementType"));
            foreach (var propertyElement in root.Elements(ns + "property"))
                definition.Properties.Add(ReadProperty(propertyElement));
            foreach (var list in definition.ActionLists())
                ReadActions(root, list.Key, list.Value);
            return definition;
        }

        /// <summary>
        /// Treats absent and empty alike, e.g. a property without a name throws "&lt;property&gt;
        /// needs the attribute name".
        /// </summary>
        private static string Required(XElement element, string attribute)
        {
            var value = (string)element.Attribute(attribute);
            if (string.IsNullOrEmpty(value))
                throw new FormatException(string.Format("<{0}> needs the attribute {1}", element.Name.LocalName, attribute));
            return value;
        }

        private static bool Flag(XElement element, string attribute, bool defaultValue)
        {
            // The explicit bool? conversion gives null for an absent attribute, so the default
            // applies; text that is not an XML boolean such as "true" or "0" throws
            // FormatException.
            var value = (bool?)element.Attribute(attribute);
            return value ?? defaultValue;
        }

        private static Property ReadProperty(XElement element)
        {
            var name = Required(element, "name");
            // Passing true makes an unresolvable type name throw, which aborts reading the whole
            // definition.
            var type = Type.GetType(Required(element, "type"), true);
            var text = (string)element.Attribute("value");
            // The value is parsed with the type's converter in the invariant culture, so text like
            // "1.5" reads the same on every machine; with no value attribute the value stays null.
            object value = text == null ? null : TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
            var rules = element.Elements(ns + "validationRule").Select(ReadRule).ToArray();
            var postSetActions = new Dictionary<string, string[]>();
            ReadActions(element, "postSetAction", postSetActions);
            // Only deletable goes through the constructor; the other flags and the DML source are
            // set afterwards by the initializer.
            return new Property(name, (string)element.Attribute("displayName") ?? name, value, rules, postSetActions, Flag(element, "deletable", false))
                       {
                           PropertyType = type,
                           Visible = Flag(element, "visible", true),
                           Editable = Flag(element, "editable", true),
                           IsHoverText = Flag(element, "hoverText", false),
                           DeleteIfEditZoi = Flag(element, "deleteIfEditZoi", false),
                           PropertySource = ElementPropertySource.DML
                       };
        }

        private static IValidationRule ReadRule(XElement element)
        {
            // The rule type must have a public parameterless constructor and implement
            // IValidationRule, or creation or the cast throws.
            var rule = (IValidationRule)Activator.CreateInstance(Type.GetType(Required(element, "type"), true));
            using (var reader = element.CreateReader())
            {
                // Moves the new reader onto the validationRule element itself, so the rule's
                // ReadXml starts on its wrapper element.
                reader.MoveToContent();
                rule.ReadXml(reader);
            }
            return rule;
        }

        private static void ReadActions(XElement parent, string elementName, Dictionary<string, string[]> actions)
        {
            foreach (var action in parent.Elements(ns + elementName))
                actions[Required(action, "name")] = action.Elements(ns + "parameter").Select(p => p.Value.Trim()).ToArray();
        }

        #endregion

        #region Writing

        public void Save(string path)
        {
            // Writes the definition as a new document at path, replacing any file already there.
            new XDocument(ToXml()).Save(path);
        }

        public XElement ToXml()
        {
            // A null TypeDisplayName is written as ElementType, matching the fallback that Read
            // applies.
            var root = new XElement(ns + "elementDefinition",
                                    new XAttribute("version", DefinitionVersion),
                                    new XAttribute("elementType", ElementType),
                                    new XAttribute("displayName", TypeDisplayName ?? ElementType));
            foreach (var property in Properties)
                root.Add(WriteProperty(property));
            foreach (var list in ActionLists())
                root.Add(WriteActions(list.Key, list.Value));
            return root;
        }

        private static XElement WriteProperty(Property property)
        {
            var element = new XElement(ns + "property",
                                       new XAttribute("name", property.Name),
                                       new XAttribute("displayName", property.DisplayName),
                                       new XAttribute("type", SerializationService.GetSerializableTypeName(property.PropertyType)));
            // A null value writes no value attribute, so Read returns null for it again.
            if (property.Value != null)
                element.Add(new XAttribute("value", TypeDescriptor.GetConverter(property.PropertyType).ConvertToInvariantString(property.Value)));
            // All five flags are always written out, so a saved file does not depend on the
            // defaults that Read applies.
            element.Add(new XAttribute("visible", property.Visible), new XAttribute("editable", property.Editable),
                        new XAttribute("deletable", property.Deletable), new XAttribute("hoverText", property.IsHoverText),
                        new XAttribute("deleteIfEditZoi", property.DeleteIfEditZoi));
            foreach (var rule in property.ValidationRules)
            {
                // Each rule is wrapped with its serializable type name, which ReadRule later
                // passes to Type.GetType.
                var ruleElement = new XElement(ns + "validationRule", new XAttribute("type", SerializationService.GetSerializableTypeName(rule.GetType())));
                // The writer is disposed before ruleElement is added, so the rule's own XML is
                // complete inside the wrapper.
                using (var writer = ruleElement.CreateWriter())
                    rule.WriteXml(writer);
                element.Add(ruleElement);
            }
            // An empty PostSetActions dictionary adds no elements.
            element.Add(WriteActions("postSetAction", property.PostSetActions));
            return element;
        }

        private static IEnumerable<XElement> WriteActions(string elementName, IEnumerable<KeyValuePair<string, string[]>> actions)
        {
            // Writes one element per action and one parameter child per query, in array order.
            return actions.Select(a => new XElement(ns + elementName, new XAttribute("name", a.Key),
                                                    a.Value.Select(p => new XElement(ns + "parameter", p))));
        }

        #endregion
    }
}
