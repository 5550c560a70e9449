/*
 * Checks an XML stream against an XSD stream; the result holds the first error found.
 */
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Depiction.DomainModel
{
    public static class SchemaValidator
    {
        public class ValidationResult
        {
            /// <summary>
            /// A result counts as valid exactly when the handler recorded no event, so a fresh
            /// result with nothing recorded is valid.
            /// </summary>
            public bool IsValid { get { return EventArgs == null; } }
            public ValidationEventArgs EventArgs { get; internal set; }
        }

        public static ValidationResult ValidateXmlStream(Stream xmlStream, Stream schemaStream)
        {
            var result = new ValidationResult();
            var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
            // With no handler passed to XmlSchema.Read, a schema that cannot be read throws
            // instead of being recorded in the result.
            settings.Schemas.Add(XmlSchema.Read(schemaStream, null));
            // Because a handler is attached, validation errors are passed to it instead of thrown;
            // only the first is kept and later ones are ignored.
            settings.ValidationEventHandler += (sender, e) => { if (result.EventArgs == null) result.EventArgs = e; };
            // The empty loop just reads to the end of the document; validation happens as each
            // node is read.
            using (var reader = XmlReader.Create(xmlStream, settings))
                while (reader.Read())
                {
                }
            return result;
        }
    }
}
