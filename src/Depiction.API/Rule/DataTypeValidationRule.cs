/*
 * Accepts a value that is, or converts to, the rule's data type; otherwise fails with the rule's
 * message. Saved with an element definition as the type's name and the message.
 */
using System;
using System.Xml;
using Depiction.API.Service;

namespace Depiction.API.Rule
{
    public class DataTypeValidationRule : ValidationRuleBase
    {
        private Type dataType;
        private string invalidMessage;

        public DataTypeValidationRule() {}

        public DataTypeValidationRule(Type dataType, string invalidMessage)
        {
            this.dataType = dataType;
            this.invalidMessage = invalidMessage;
        }

        protected override string InvalidMessage
        {
            get { return invalidMessage; }
        }

        protected override bool Accepts(object valueToValidate)
        {
            return DepictionTypeConverter.ChangeType(valueToValidate, dataType) != null || valueToValidate == null;
        }

        protected override void ReadParts(XmlReader reader, string ns)
        {
            dataType = Type.GetType(reader.ReadElementContentAsString("dataType", ns), true);
            invalidMessage = reader.ReadElementContentAsString("message", ns);
        }

        protected override void WriteParts(XmlWriter writer, string ns)
        {
            writer.WriteElementString("dataType", ns, dataType.AssemblyQualifiedName);
            writer.WriteElementString("message", ns, invalidMessage);
        }
    }
}
