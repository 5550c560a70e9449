/*
 * The way the map view moves when panned.
 */
namespace Depiction.UI.Core.MapNavigation
{
    public enum PanDirection
    {
        Left,
        Up,
        Right,
        Down
    }
}
