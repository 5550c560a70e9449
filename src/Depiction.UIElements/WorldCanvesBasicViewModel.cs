/*
 * The world canvas's place and size on the screen: its scale, then its translation.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace Depiction.UIElements
{
    /// <summary>
    /// Children are scaled first and then moved, so a point p is shown at p × scale + translate.
    /// With a scale of 2 and a translate of (10, 0), (5, 5) is shown at (20, 10).
    /// </summary>
    public class WorldCanvesBasicViewModel : Canvas
    {
        public WorldCanvesBasicViewModel()
        {
            Scale = new ScaleTransform(1, 1);
            Translate = new TranslateTransform();
            TransGroup = new TransformGroup();
            TransGroup.Children.Add(Scale);
            TransGroup.Children.Add(Translate);
            RenderTransform = TransGroup;
        }

        /// <summary>
        /// The group holds these same objects, so changing their values moves the canvas without
        /// rebuilding the group.
        /// </summary>
        public ScaleTransform Scale { get; private set; }
        public TranslateTransform Translate { get; private set; }
        public TransformGroup TransGroup { get; private set; }
    }
}
