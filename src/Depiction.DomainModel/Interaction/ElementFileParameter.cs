/*
 * One input of a rule's behaviour or condition: an element query read on the publisher or the
 * subscriber of the rule, or (Type Value) the query text itself.
 */
using Depiction.Core.Interface;

namespace Depiction.DomainModel.Interaction
{
    public class ElementFileParameter : IElementFileParameter
    {
        public string ElementQuery { get; set; }
        public ElementFileParameterType Type { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as IElementFileParameter;
            return other != null && other.Type == Type && other.ElementQuery == ElementQuery;
        }

        public override int GetHashCode()
        {
            return (ElementQuery ?? string.Empty).GetHashCode() ^ Type.GetHashCode();
        }
    }
}
