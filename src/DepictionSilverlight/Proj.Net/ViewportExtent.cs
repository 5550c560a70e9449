/*
 * A geographic box laid out over a canvas of the given size in pixels.
 */
namespace DepictionSilverlight.Proj.Net
{
    public class ViewportExtent
    {
        public ViewportExtent(BoundingBox extent, double width, double height)
        {
            Extent = extent;
            Width = width;
            Height = height;
        }

        public BoundingBox Extent { get; private set; }
        public double Width { get; private set; }
        public double Height { get; private set; }
    }
}
