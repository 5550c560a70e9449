/*
 * The directions the navigation control pans in.
 */
namespace DepictionSilverlight.UI
{
    public enum NavigationControlPanDirection
    {
        Left,
        Up,
        Right,
        Down
    }
}
