/*
 * The label that an element shows on the map.
 */
namespace Depiction.UI.Core.Interface
{
    public interface ILabelElement
    {
    }
}
