/*
 * The clip window of a revealer: its shape, place and frame on the map panel.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Depiction.UI.Core.RevealerStuff;

namespace Depiction.UI.Core.Interface
{
    public interface IClipController
    {
        RevealerShape RevealerShape { get; set; }
        bool Moveable { get; set; }
        bool BorderVisible { get; set; }
        bool Highlighted { get; set; }
        Geometry ClipGeometry { get; set; }
        Rect Rect { get; }
        void ReAdjustClipperRegion(Rect rect);
        void AddClipToPanel(Panel panel);
        void RemoveClipFromPanel(Panel panel);
        void MaximizeClipControl();
        void MinimizeClipControl();
    }
}
