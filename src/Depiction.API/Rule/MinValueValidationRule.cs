/*
 * Accepts a value not below the rule's minimum: a number, or a measurement (distance, ...)
 * compared in the minimum's units. Saved with an element definition as the minimum's type and its
 * invariant text.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Depiction.API.Interface;
using Depiction.API.Service;

namespace Depiction.API.Rule
{
    public class MinValueValidationRule : ValidationRuleBase
    {
        /// <summary>
        /// The bound, whose type every value is converted to; the parameterless constructor leaves
        /// it null until ReadParts fills it.
        /// </summary>
        private object minimum;

        public MinValueValidationRule() {}

        public MinValueValidationRule(object minimum)
        {
            this.minimum = minimum;
        }

        protected override string InvalidMessage
        {
            get { return string.Format("The value must be at least {0}.", minimum); }
        }

        protected override bool Accepts(object valueToValidate)
        {
            // The value is first changed to the minimum's own type, so with a minimum of 5 the
            // text "7" becomes 7, and 7.CompareTo(5) = 1 passes. A measurement minimum compares
            // amounts in the minimum's system and scale instead. A null value fails either way:
            // the call on null throws, and Validate counts any exception as a refusal.
            var value = DepictionTypeConverter.ChangeType(valueToValidate, minimum.GetType());
            var measurement = minimum as IMeasurement;
            return measurement != null
                       ? ((IMeasurement)value).GetValue(measurement.InternalSystemAndScale) >= measurement.Value
                       : ((IComparable)value).CompareTo(minimum) >= 0;
        }

        /// <summary>
        /// Reads the parts in the order WriteParts writes them. The invariant text keeps the saved
        /// minimum the same whatever the user's culture.
        /// </summary>
        protected override void ReadParts(XmlReader reader, string ns)
        {
            var type = Type.GetType(reader.ReadElementContentAsString("dataType", ns), true);
            minimum = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(reader.ReadElementContentAsString("minimum", ns));
        }

        protected override void WriteParts(XmlWriter writer, string ns)
        {
            writer.WriteElementString("dataType", ns, minimum.GetType().AssemblyQualifiedName);
            writer.WriteElementString("minimum", ns, TypeDescriptor.GetConverter(minimum).ConvertToInvariantString(minimum));
        }
    }
}
