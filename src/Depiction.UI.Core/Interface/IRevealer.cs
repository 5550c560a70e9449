/*
 * A revealer: a movable window on the map that shows the layers chosen for it.
 */
namespace Depiction.UI.Core.Interface
{
    public interface IRevealer : IElementDisplayer
    {
        IClipController ClipController { get; }
        double Opacity { get; set; }
        bool RectShape { get; set; }
        bool Moveable { get; set; }
        bool RevealerVisible { get; set; }
        void Maximize();
    }
}
