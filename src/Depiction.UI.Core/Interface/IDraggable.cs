/*
 * Something the user can drag on the map: its place in world-canvas pixels.
 */
using System.Windows;

namespace Depiction.UI.Core.Interface
{
    public interface IDraggable
    {
        Point PixelLocation { get; set; }
    }
}
