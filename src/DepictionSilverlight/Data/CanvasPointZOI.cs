/*
 * One outline of an element's zone of influence in world-canvas units, ready to draw, with the
 * element's hover text and its colours as published (colour text, drawn through ColorConverter).
 */
using System.Windows.Media;

namespace DepictionSilverlight.Data
{
    public class CanvasPointZOI
    {
        public PathGeometry PathGeometry { get; set; }
        public string HoverText { get; set; }
        public string StrokeColor { get; set; }
        public string FillColor { get; set; }
    }
}
