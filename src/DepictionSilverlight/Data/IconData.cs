/*
 * Where and how large an element's icon is drawn: its location in world-canvas units and its size.
 */
using System.Windows;

namespace DepictionSilverlight.Data
{
    public class IconData
    {
        public double Height { get; set; }
        public double Width { get; set; }
        public Point PixelLocation { get; set; }
    }
}
