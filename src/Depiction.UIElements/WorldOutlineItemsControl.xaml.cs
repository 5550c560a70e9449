/*
 * The outlines of the world's countries under the map; its lines keep one screen pixel wide
 * whatever the map's scale (WorldScale).
 */
using System.Windows;
using System.Windows.Controls;

namespace Depiction.UIElements
{
    public partial class WorldOutlineItemsControl : ItemsControl
    {
        /// <summary>
        /// When the scale changes, the line thickness becomes its inverse, so after the map's
        /// scaling a line is drawn one screen pixel wide: a WorldScale of 4 gives a LineThickness
        /// of 0.25.
        /// </summary>
        public static readonly DependencyProperty WorldScaleProperty =
            DependencyProperty.Register("WorldScale", typeof(double), typeof(WorldOutlineItemsControl),
                                        new PropertyMetadata(1.0, (d, e) => d.SetValue(LineThicknessProperty, 1.0 / (double)e.NewValue)));

        /// <summary>
        /// The default of 1 matches WorldScale's default of 1, because the callback runs only on a
        /// change.
        /// </summary>
        public static readonly DependencyProperty LineThicknessProperty =
            DependencyProperty.Register("LineThickness", typeof(double), typeof(WorldOutlineItemsControl), new PropertyMetadata(1.0));

        public WorldOutlineItemsControl()
        {
            InitializeComponent();
        }

        public double WorldScale
        {
            get { return (double)GetValue(WorldScaleProperty); }
            set { SetValue(WorldScaleProperty, value); }
        }

        /// <summary>
        /// There is no setter; the thickness follows WorldScale through the callback above.
        /// </summary>
        public double LineThickness
        {
            get { return (double)GetValue(LineThicknessProperty); }
        }
    }
}
