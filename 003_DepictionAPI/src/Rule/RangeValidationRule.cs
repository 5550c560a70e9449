/*
 * Accepts a number between the rule's bounds, both included. Saved with an element definition as
 * the two bounds.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.Service;
using Depiction.API.ValueObject;

namespace Depiction.API.Rule
{
    public class RangeValidationRule : IValidationRule
    {
        private double minimum;
        private double maximum;

        public RangeValidationRule() {}

        public RangeValidationRule(double minimum, double maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        public ValidationRuleParameter[] Parameters
        {
            get { return new ValidationRuleParameter[0]; }
        }

        public ValidationResult Validate(object valueToValidate)
        {
            string message = string.Format("The value must be between {0} and {1}.", minimum, maximum);
            try
            {
                var value = (double)DepictionTypeConverter.ChangeType(valueToValidate, typeof(double));
                bool inRange = value >= minimum && value <= maximum;
                return new ValidationResult { IsValid = inRange, Message = inRange ? null : message };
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
            minimum = reader.ReadElementContentAsDouble("minimum", ns);
            maximum = reader.ReadElementContentAsDouble("maximum", ns);
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            string ns = Constants.DepictionXmlNameSpace;
            writer.WriteElementString("minimum", ns, XmlConvert.ToString(minimum));
            writer.WriteElementString("maximum", ns, XmlConvert.ToString(maximum));
        }
    }
}
