/*
 * The frame the validation rules share: a value the rule's test accepts is valid; a value it
 * refuses, or cannot convert, fails with the rule's message. A rule is saved in its own element
 * as the parts its subclass writes.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using Depiction.API.Entity;
using Depiction.API.Interface;
using Depiction.API.ValueObject;

namespace Depiction.API.Rule
{
    public abstract class ValidationRuleBase : IValidationRule
    {
        public ValidationRuleParameter[] Parameters
        {
            get { return new ValidationRuleParameter[0]; }
        }

        protected abstract string InvalidMessage { get; }

        protected abstract bool Accepts(object valueToValidate);

        protected abstract void ReadParts(XmlReader reader, string ns);

        protected abstract void WriteParts(XmlWriter writer, string ns);

        public ValidationResult Validate(object valueToValidate)
        {
            bool valid;
            try
            {
                valid = Accepts(valueToValidate);
            }
            catch (Exception)
            {
                valid = false;
            }
            return new ValidationResult { IsValid = valid, Message = valid ? null : InvalidMessage };
        }

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            reader.ReadStartElement();
            ReadParts(reader, Constants.DepictionXmlNameSpace);
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            WriteParts(writer, Constants.DepictionXmlNameSpace);
        }
    }
}
