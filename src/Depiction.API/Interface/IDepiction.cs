/*
 * Element lookup: the first element with a given tag, or every element of a type.
 */
namespace Depiction.API.Interface
{
    public interface IDepiction
    {
        IElement GetFirstElementByTag(string tag);

        IElement[] GetElementsByType(string elementType);
    }
}
