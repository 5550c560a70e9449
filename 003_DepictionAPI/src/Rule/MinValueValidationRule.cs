/*
 * Accepts a value not below the rule's minimum: a number, or a measurement (distance, ...)
 * compared in the minimum's units. Saved with an element definition as the minimum's type and its
 * invariant text.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Schema;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;

namespace Depiction.API.Rule
{
    public class MinValueValidationRule : IValidationRule
    {
        private object minimum;

        public MinValueValidationRule() {}

        public MinValueValidationRule(object minimum)
        {
            this.minimum = minimum;
        }

        public ValidationRuleParameter[] Parameters
        {
            get { return new ValidationRuleParameter[0]; }
        }

        public ValidationResult Validate(object valueToValidate)
        {
            string message = string.Format("The value must be at least {0}.", minimum);
            try
            {
                var value = DepictionTypeConverter.ChangeType(valueToValidate, minimum.GetType());
                var measurement = minimum as IMeasurement;
                bool notBelow = measurement != null
                                    ? ((IMeasurement)value).GetValue(measurement.InternalSystemAndScale) >= measurement.Value
                                    : ((IComparable)value).CompareTo(minimum) >= 0;
                return new ValidationResult { IsValid = notBelow, Message = notBelow ? null : message };
            }
            catch (Exception)
            {
                return new ValidationResult { IsValid = false, Message = message };
            }
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            string ns = Constants.DepictionXmlNameSpace;
            reader.ReadStartElement();
            var type = Type.GetType(reader.ReadElementContentAsString("dataType", ns), true);
            minimum = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(reader.ReadElementContentAsString("minimum", ns));
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            string ns = Constants.DepictionXmlNameSpace;
            writer.WriteElementString("dataType", ns, minimum.GetType().AssemblyQualifiedName);
            writer.WriteElementString("minimum", ns, TypeDescriptor.GetConverter(minimum).ConvertToInvariantString(minimum));
        }
    }
}
