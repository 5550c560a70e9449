/*
 * Lets the user reshape an element's zone of influence on the map: each side of each of the
 * zone's lines and rings becomes a handle (a HittestableLineVM in a thumb styled by the element
 * templates' "ZOIEditThumbStyle"), and the moved sides are written back as the zone's geometry.
 * ToggleEditHelpCommand (parameter: the adorner) asks the map to show or hide the editing hints.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Depiction.API;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using NetTopologySuite.Geometries;
using Point = System.Windows.Point;

namespace Depiction.UI.Core
{
    public class UIElementZOIAdorner : Adorner
    {
        public static readonly RoutedUICommand ToggleEditHelpCommand = new RoutedUICommand("Zone editing hints", "ToggleEditHelp", typeof(UIElementZOIAdorner));

        /// <summary>
        /// The adorner's single visual child, holding one Thumb per side, each with its
        /// HittestableLineVM as DataContext.
        /// </summary>
        private readonly Canvas handles = new Canvas();
        /// <summary>
        /// One ordered list of sides per ring or line of the zone. ApplyLinesToZone rebuilds the
        /// geometry from it.
        /// </summary>
        private readonly List<List<HittestableLineVM>> rings = new List<List<HittestableLineVM>>();
        private IZoneOfInfluence zone;

        public bool adornerRemoved;
        public VisualHolder visualHolderToAdorn;

        public UIElementZOIAdorner(UIElement adornedElement, VisualHolder holder) : base(adornedElement)
        {
            visualHolderToAdorn = holder;
            AddVisualChild(handles);
        }

        public void AdornElement(VisualHolder holder)
        {
            visualHolderToAdorn = holder;
            // Clearing first lets the adorner be pointed at another holder without keeping old
            // handles. With no element or no zone the lists stay empty, so ApplyLinesToZone does
            // nothing.
            handles.Children.Clear();
            rings.Clear();
            var element = holder.DataContext as IElement;
            zone = element == null ? null : element.ZoneOfInfluence;
            if (zone == null) return;
            var style = holder.TryFindResource("ZOIEditThumbStyle") as Style;
            foreach (var ring in zone.ZOIWorldPixelGeometries)
            {
                var lines = new List<HittestableLineVM>();
                // A ring of n points gives n-1 sides. For example, a square stored as 5 points,
                // with the first repeated at the end, gives 4 sides.
                for (var i = 0; i + 1 < ring.Count; i++)
                    lines.Add(new HittestableLineVM(this, ring[i], ring[i + 1]));
                // Closed means more than two points with the last equal to the first. Only then
                // are the first and last sides linked to each other, so dragging either moves
                // their shared corner on both.
                var closed = ring.Count > 2 && ring[0] == ring[ring.Count - 1];
                for (var i = 0; i < lines.Count; i++)
                {
                    lines[i].Previous = i > 0 ? lines[i - 1] : closed ? lines[lines.Count - 1] : null;
                    lines[i].Next = i + 1 < lines.Count ? lines[i + 1] : closed ? lines[0] : null;
                    // The style is looked up from the holder. If none is found, Style is null and
                    // the thumb keeps its default look.
                    handles.Children.Add(new Thumb { DataContext = lines[i], Style = style });
                }
                rings.Add(lines);
            }
        }

        public void RemoveElementAdorner()
        {
            var layer = AdornerLayer.GetAdornerLayer(AdornedElement);
            if (layer != null) layer.Remove(this);
            adornerRemoved = true;
        }

        /// <summary>
        /// The sides' points, back through the map's converter, become the zone's lines or its
        /// polygon (first ring the shell, the others holes).
        /// </summary>
        public void ApplyLinesToZone()
        {
            var converter = DepictionAccess.PixelConverter;
            // Skips the write when nothing is adorned or the map has no pixel converter.
            if (zone == null || converter == null || rings.Count == 0) return;
            var factory = new GeometryFactory();
            // A ring's points are the first point of every side plus the last side's end, so 4
            // sides give back 5 points. Each point goes back through the converter to latitude and
            // longitude.
            var lines = rings.Select(ring => ring.Select(l => l.BasePoints[0]).Concat(new[] { ring.Last().BasePoints[1] })
                                                 .Select(p => ToCoordinate(converter.GeoCanvasToWorld(p))).ToArray()).ToList();
            NetTopologySuite.Geometries.Geometry geometry;
            // A polygon needs every ring to have at least 4 points, the smallest closed triangle.
            // Otherwise, or for other zone types, one ring becomes a line string and several
            // become a multi-line string.
            if (zone.GeometryType == GeometryType.Polygon && lines.All(l => l.Length >= 4))
                geometry = factory.CreatePolygon(factory.CreateLinearRing(lines[0]), lines.Skip(1).Select(factory.CreateLinearRing).ToArray());
            else if (lines.Count == 1)
                geometry = factory.CreateLineString(lines[0]);
            else
                geometry = factory.CreateMultiLineString(lines.Select(factory.CreateLineString).ToArray());
            zone.SetGeometry(geometry);
        }

        private static Coordinate ToCoordinate(LatitudeLongitude position)
        {
            // Coordinate takes X then Y, so longitude goes first.
            return new Coordinate(position.Longitude, position.Latitude);
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// Returns the handles canvas for any index, matching the single child added in the
        /// constructor.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return handles;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Gives the handles the whole adorned area, so thumbs placed in its coordinates line
            // up with the element.
            handles.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
