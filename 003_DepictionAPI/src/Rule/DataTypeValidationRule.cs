/*
 * Accepts a value that is, or converts to, the rule's data type; otherwise fails with the rule's
 * message. Saved with an element definition as the type's name and the message.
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
    public class DataTypeValidationRule : IValidationRule
    {
        private Type dataType;
        private string invalidMessage;

        public DataTypeValidationRule() {}

        public DataTypeValidationRule(Type dataType, string invalidMessage)
        {
            this.dataType = dataType;
            this.invalidMessage = invalidMessage;
        }

        public ValidationRuleParameter[] Parameters
        {
            get { return new ValidationRuleParameter[0]; }
        }

        public ValidationResult Validate(object valueToValidate)
        {
            try
            {
                bool converted = DepictionTypeConverter.ChangeType(valueToValidate, dataType) != null || valueToValidate == null;
                return new ValidationResult { IsValid = converted, Message = converted ? null : invalidMessage };
            }
            catch (Exception)
            {
                return new ValidationResult { IsValid = false, Message = invalidMessage };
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
            dataType = Type.GetType(reader.ReadElementContentAsString("dataType", ns), true);
            invalidMessage = reader.ReadElementContentAsString("message", ns);
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            string ns = Constants.DepictionXmlNameSpace;
            writer.WriteElementString("dataType", ns, dataType.AssemblyQualifiedName);
            writer.WriteElementString("message", ns, invalidMessage);
        }
    }
}
