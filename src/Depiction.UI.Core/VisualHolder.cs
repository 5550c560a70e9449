/*
 * Holds the drawing of an element on the map (its zone of influence) as one focusable piece, so
 * that clicking it can select the element for editing.
 */
using System.Windows.Controls;

namespace Depiction.UI.Core
{
    public class VisualHolder : ContentControl
    {
        public VisualHolder()
        {
            Focusable = true;
        }
    }
}
