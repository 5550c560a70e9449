/*
 * Plug-in entry for making elements by type name, plus a call that loads element prototypes from a
 * named directory.
 */
namespace Depiction.API.Interface
{
    /// <summary>
    /// Interface for returning a new IElement to calling plugin code
    /// </summary>
    public interface IElementFactory
    {
        /// <summary>
        /// Create the specified element.
        /// <param name="typeName">Name of the element type to create.</param>
        /// <returns>IElement with that meta-data type.</returns>
        IElement CreateElement(string typeName);

        void LoadPrototypesFromDirectory(string directoryName);
    }
}
