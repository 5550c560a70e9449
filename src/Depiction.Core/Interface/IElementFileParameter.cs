/*
 * Tags a parameter's element query as referring to the subscriber, the publisher or a plain value,
 * and redeclares Equals and GetHashCode as part of the contract.
 */
namespace Depiction.Core.Interface
{
    public enum ElementFileParameterType
    {
        Subscriber,
        Publisher,
        Value
    }

    public interface IElementFileParameter
    {
        string ElementQuery { get; set; }
        ElementFileParameterType Type { get; set; }
        bool Equals(object obj);
        int GetHashCode();
    }
}
