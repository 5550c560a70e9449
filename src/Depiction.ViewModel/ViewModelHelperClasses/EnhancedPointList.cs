using System.Collections.Generic;
using System.Windows;

namespace Depiction.ViewModel.ViewModelHelperClasses
{
    public enum PointListType { Line, Shell, Hole };
    public class EnhancedPointList
    {
        /// <summary>
        /// Gets or sets the points that make up a Georgraphic outline (LinearRing, LinearString or LinearRing)
        /// </summary>
        /// <value>The outline.</value>
        public List<Point> Outline { get; set; }
        public bool IsClosed { get; set; }
        public bool IsFilled { get; set; }
        public PointListType TypeOfPointList { get; set; }

        public EnhancedPointList()
        {
            Outline = new List<Point>();
        }

        /// <summary>
        /// Add an offset for where this point collection is
        /// relative to the map (or relative to the origin if no map exists yet)
        /// </summary>
        /// <param name="offset">The offset.</param>
        public virtual void ShiftPoints(Point offset)
        {
            for (int i = 0; i < Outline.Count; i++)
            {
                Point p = Outline[i];
                Outline[i] = new Point(p.X + offset.X, p.Y + offset.Y);
            }
        }
    }

    /// <summary>
    /// An object that represents points of a geographic outline within a GIS view and 
    /// its holes.
    /// </summary>
    /// <remarks>The points are really particles when zoomed out a lot</remarks>
    public class EnhancedPointListWithChildren : EnhancedPointList
    {
        /// <summary>
        /// Gets or sets the holes.
        /// </summary>
        /// <value>The holes.</value>
        public List<EnhancedPointList> Children { get; set; }

        public EnhancedPointListWithChildren()
        {
            Children = new List<EnhancedPointList>();
        }

        /// <summary>
        /// Shifts the points.
        /// </summary>
        /// <param name="offset">The offset.</param>
        public override void ShiftPoints(Point offset)
        {
            foreach (EnhancedPointList child in Children)
            {
                child.ShiftPoints(offset);
            }
            base.ShiftPoints(offset);
        }
    }
}
