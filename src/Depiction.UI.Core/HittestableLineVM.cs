/*
 * One side of a zone of influence being edited: its two end points on the map, drawn as a thick
 * line the user can grab. Moving it moves the ends it shares with the sides before and after it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Depiction.UI.Core.Interface;

namespace Depiction.UI.Core
{
    public class HittestableLineVM : NotifyPropertyChangedBase
    {
        private static readonly Brush NormalBrush = Brushes.RoyalBlue;
        private static readonly Brush MouseOverBrush = Brushes.Orange;
        private readonly UIElementZOIAdorner owner;
        private Brush stroke = NormalBrush;

        public HittestableLineVM(UIElementZOIAdorner owner, Point start, Point end)
        {
            this.owner = owner;
            BasePoints = new List<Point> { start, end };
            CreateDrawPoints();
        }

        public List<Point> BasePoints { get; private set; }
        public PointCollection DrawPoints { get; private set; }
        public HittestableLineVM Previous { get; set; }
        public HittestableLineVM Next { get; set; }

        public Brush Stroke
        {
            get { return stroke; }
            private set { stroke = value; NotifyPropertyChanged("Stroke"); }
        }

        public void SetMouseOverColors() { Stroke = MouseOverBrush; }
        public void SetNormalColors() { Stroke = NormalBrush; }

        public void OffsetAllBasePoints(double dx, double dy)
        {
            var delta = new Vector(dx, dy);
            BasePoints = BasePoints.Select(p => p + delta).ToList();
        }

        /// <summary>
        /// Moves the neighbours' ends that stood at this side's old ends by the same amount.
        /// </summary>
        public void OffsetAndRedrawNeighbors(List<Point> oldLocations, double dx, double dy)
        {
            var delta = new Vector(dx, dy);
            foreach (var neighbor in new[] { Previous, Next }.Where(n => n != null && n != this))
            {
                for (var i = 0; i < neighbor.BasePoints.Count; i++)
                    if (oldLocations.Contains(neighbor.BasePoints[i])) neighbor.BasePoints[i] += delta;
                neighbor.CreateDrawPoints();
            }
        }

        public void CreateDrawPoints()
        {
            DrawPoints = new PointCollection(BasePoints);
            NotifyPropertyChanged("DrawPoints");
        }

        /// <summary>
        /// Writes the edited sides back into the element's zone.
        /// </summary>
        public void RedrawShape()
        {
            owner.ApplyLinesToZone();
        }
    }
}
