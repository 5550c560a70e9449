/*
 * The view side of an element, as the map displayers see it.
 */
namespace Depiction.UI.Core.Interface
{
    public interface IElementView
    {
    }
}
