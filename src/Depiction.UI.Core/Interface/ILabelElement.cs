/*
 * The label that an element shows on the map.
 */
namespace Depiction.UI.Core.Interface
{
    public interface ILabelElement
    {
        /// <summary>The key of the element the label belongs to.</summary>
        string ParentElementKey { get; }
    }
}
