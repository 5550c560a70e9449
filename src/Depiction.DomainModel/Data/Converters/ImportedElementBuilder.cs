/*
 * Makes an element of the requested type from the fields of an imported feature or row: a field
 * named ElementKey (as the GML export writes it) becomes the element's key, ElementType is left
 * out, a field the element has sets that property (when it converts to its type), and any other field is
 * added as a property from the source.
 */
using System.Collections.Generic;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;

namespace Depiction.DomainModel.Data.Converters
{
    internal static class ImportedElementBuilder
    {
        public const string ElementKeyField = "ElementKey";
        public const string ElementTypeField = "ElementType";

        public static IElementInternal CreateElement(string elementType, IDictionary<string, string> fields, ElementPropertySource source)
        {
            IElementInternal element = CommonData.ElementLibrarian.GetPrototype(elementType);
            if (element == null)
                throw new KeyNotFoundException(string.Format("There is no element definition named {0}", elementType));
            foreach (var field in fields)
            {
                if (field.Key == ElementKeyField)
                {
                    if (!string.IsNullOrEmpty(field.Value) && element is BaseElement)
                        ((BaseElement)element).ElementKey = field.Value;
                    continue;
                }
                if (field.Key == ElementTypeField || string.IsNullOrEmpty(field.Key))
                    continue;
                IProperty property = element.GetProperty(field.Key);
                if (property == null)
                {
                    element.AddProperty(new Property(field.Key, field.Key, field.Value, null, null, true) { PropertySource = source, Visible = true });
                    continue;
                }
                // a value that does not convert to the property's type is refused by the property's validation
                property.Set(field.Value, false, SetWeight.Add);
            }
            return element;
        }
    }
}
