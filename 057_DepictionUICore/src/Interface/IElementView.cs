/*
 * The view side of an element, as the map displayers see it: brought to the front while it is
 * being edited, and clicked.
 */
using System.Windows;

namespace Depiction.UI.Core.Interface
{
    public interface IElementView
    {
        void ElementToFront();
        void ElementToNormal();
        void RunClickActionsOnElement(Point clickPosition);
    }
}
