/*
 * Accepts a number between the rule's bounds, both included. Saved with an element definition as
 * the two bounds.
 */
using System.Xml;
using Depiction.API.Service;

namespace Depiction.API.Rule
{
    public class RangeValidationRule : ValidationRuleBase
    {
        private double minimum;
        private double maximum;

        public RangeValidationRule() {}

        public RangeValidationRule(double minimum, double maximum)
        {
            this.minimum = minimum;
            this.maximum = maximum;
        }

        protected override string InvalidMessage
        {
            get { return string.Format("The value must be between {0} and {1}.", minimum, maximum); }
        }

        /// <summary>
        /// Both bounds are included: with 0 and 10, the value 10 passes and 10.5 fails. Text that
        /// does not convert, or null, whose cast to double throws, is refused through Validate's
        /// exception catch.
        /// </summary>
        protected override bool Accepts(object valueToValidate)
        {
            var value = (double)DepictionTypeConverter.ChangeType(valueToValidate, typeof(double));
            // NaN fails both comparisons, so it is refused, and a minimum above the maximum lets
            // no value pass.
            return value >= minimum && value <= maximum;
        }

        protected override void ReadParts(XmlReader reader, string ns)
        {
            minimum = reader.ReadElementContentAsDouble("minimum", ns);
            maximum = reader.ReadElementContentAsDouble("maximum", ns);
        }

        protected override void WriteParts(XmlWriter writer, string ns)
        {
            // XmlConvert writes culture-free text that ReadElementContentAsDouble reads back. The
            // minimum must come first, because ReadParts reads in that order.
            writer.WriteElementString("minimum", ns, XmlConvert.ToString(minimum));
            writer.WriteElementString("maximum", ns, XmlConvert.ToString(maximum));
        }
    }
}
