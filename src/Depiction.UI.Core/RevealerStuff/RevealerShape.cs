/*
 * The outline of a revealer's window.
 */
namespace Depiction.UI.Core.RevealerStuff
{
    public enum RevealerShape
    {
        Rect,
        Circle
    }
}
