/*
 * Lets a user reshape an element's polygon zone of influence through mouse and focus events on its
 * VisualHolder. A left click on a polygon zone focuses the holder. GotFocus then brings the
 * element to front and, when zone editing is allowed, attaches one UIElementZOIAdorner, which the
 * other handlers share through zoiAdorner. Thumbs inside that adorner move line segments and their
 * neighbors while dragged, and rebuild the shape when the drag ends. LostFocus returns the element
 * to normal order, finalizes the zone geometry and marks the adorner removed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;
using Depiction.UI.Core;
using Depiction.API.ValueObject;
using Depiction.UI.Core.Interface;

namespace Depiction.Resources.SecondGenResources.ElementTemplates
{
    public partial class ZOIElementTemplates
    {
        /// <summary>
        /// Never set back to null here, so once an adorner has been attached, LostFocus and
        /// ZOIMouse_Leave keep finding it; it is flagged through adornerRemoved rather than
        /// cleared.
        /// </summary>
        UIElementZOIAdorner zoiAdorner; // keeps track of current zoiAdorner so that other event handlers can call methods on it

        #region ZOI VisualHolder Handlers
        /// <summary>
        /// Non-polygon zones return before Focus is called, so a click never brings them to
        /// GotFocus. The click point is taken relative to the holder and is passed on only when the
        /// DataContext is also an IElementView.
        /// </summary>
        void ZOI_LeftButtonDown(object sender, MouseButtonEventArgs e) {
            var vh = sender as VisualHolder;
            if (vh == null) return;

            var element = vh.DataContext as IElement;
            if (element == null) return;

            var zoi = element.ZoneOfInfluence;
            if (zoi.GeometryType != GeometryType.Polygon) return;

            vh.Focus();  // adds zoi editing ability

            var elementView = vh.DataContext as IElementView;
            if (elementView == null) return;

            elementView.RunClickActionsOnElement(e.GetPosition(vh));
        }

        /// <summary>
        /// Re-attaches the adorner only when the holder is already focused and editable, for
        /// example when the pointer comes back after ZOIMouse_Leave flagged it;
        /// AttachAdornerToVisualHolder drops the previous adorner first.
        /// </summary>
        void ZOIMouse_Enter(object sender, MouseEventArgs e) {
            var visualHolder = sender as VisualHolder;
            if (visualHolder == null) return;

            var element = visualHolder.DataContext as IElement;
            if (element == null) return;
            
            if (visualHolder.IsFocused && element.CanEditZoi()) 
                AttachAdornerToVisualHolder(visualHolder);
        }

        /// <summary>
        /// Runs after ZOI_LeftButtonDown calls Focus. A DataContext that is not an IElement skips
        /// the editability check, so the adorner is attached anyway.
        /// </summary>
        void GotFocus(object sender, RoutedEventArgs e) {
            var visualHolder = sender as VisualHolder;
            if (visualHolder == null) return;

            var element = visualHolder.DataContext as IElementView;
            if (element != null)
                element.ElementToFront();

            if (visualHolder.DataContext is IElement) {
                var ie = (IElement) visualHolder.DataContext;
                if (!ie.CanEditZoi()) return;
            }
            AttachAdornerToVisualHolder(visualHolder);
        }

        /// <summary>
        /// Acts only when the left button is still pressed as the pointer leaves; the adorner stays
        /// in its layer and is only flagged, and the help command toggled.
        /// </summary>
        void ZOIMouse_Leave(object sender, MouseEventArgs e) {
            var visualHolder = sender as VisualHolder;
            if (visualHolder == null) return;
            if (e.LeftButton == MouseButtonState.Pressed && zoiAdorner != null) {
                zoiAdorner.adornerRemoved = true;
                UIElementZOIAdorner.ToggleEditHelpCommand.Execute(zoiAdorner, Application.Current.MainWindow);
            }
        }

        /// <summary>
        /// Returns before ElementToNormal when no adorner has ever been attached. Geometry is
        /// finalized on the holder the adorner was built for, which need not be the sender.
        /// </summary>
        void LostFocus(object sender, RoutedEventArgs e) {
            if (zoiAdorner == null) return;
            var visualHolder = sender as VisualHolder;
            if (visualHolder == null) return;

            var element = visualHolder.DataContext as IElementView;
            if (element != null)
                element.ElementToNormal();

            if (zoiAdorner.visualHolderToAdorn == null) return;

            var elementToAdorn = zoiAdorner.visualHolderToAdorn.DataContext as IElement;
            if (elementToAdorn == null) return;
            var zoi = elementToAdorn.ZoneOfInfluence;
            if (zoi != null)
                zoi.FinalizeZOIGeometryChanges();

            zoiAdorner.adornerRemoved = true;

            UIElementZOIAdorner.ToggleEditHelpCommand.Execute(zoiAdorner, Application.Current.MainWindow);
        }
        #endregion

        #region Private
        /// <summary>
        /// The holder needs an adorner layer among its ancestors, because
        /// AdornerLayer.GetAdornerLayer returns null otherwise. The steps run in order: drop the
        /// old adorner, build one for vh, add it to the layer, adorn the holder, then toggle edit
        /// help.
        /// </summary>
        void AttachAdornerToVisualHolder(VisualHolder vh) {
            // remove existing adorner if one got left around through an event glitch.
            if (zoiAdorner != null)
                zoiAdorner.RemoveElementAdorner();
            zoiAdorner = new UIElementZOIAdorner(vh, vh);
            var adornerLayer = AdornerLayer.GetAdornerLayer(vh);
            adornerLayer.Add(zoiAdorner);
            zoiAdorner.AdornElement(vh);
            UIElementZOIAdorner.ToggleEditHelpCommand.Execute(zoiAdorner , Application.Current.MainWindow);
        }
        #endregion Private

        /// <summary>
        /// Highlights the segment under the pointer. Senders that are not thumbs, and thumbs
        /// without a HittestableLineVM, are ignored, as in ZOIThumb_Leave.
        /// </summary>
        void ZOIThumb_Enter(object sender, MouseEventArgs e) {
            if (sender is Thumb) {
                var thumb = (Thumb) sender;
                var line = thumb.DataContext as HittestableLineVM;
                if (line == null) return;
                line.SetMouseOverColors();
            }
        }

        void ZOIThumb_Leave(object sender, MouseEventArgs e) {
            if (sender is Thumb) {
                var thumb = (Thumb) sender;
                var line = thumb.DataContext as HittestableLineVM;
                if (line == null) return;
                line.SetNormalColors();
            }
        }

        void ZOIThumb_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e) {
            var thumb = sender as Thumb;
            if (thumb == null) return;
            var line = thumb.DataContext as HittestableLineVM;
            if (line == null) return;

            var horizontalChange = e.HorizontalChange;
            var verticalChange = e.VerticalChange;

            // Adds the change to the thumb's current translation so the thumb follows the pointer;
            // for example, offset (10, 5) with change (3, -2) gives (13, 3).
            double x = thumb.RenderTransform.Value.OffsetX + horizontalChange;
            double y = thumb.RenderTransform.Value.OffsetY + verticalChange;

            var trans = new TranslateTransform(x, y);
            thumb.RenderTransform = trans;

            // The base points are copied before OffsetAllBasePoints, so OffsetAndRedrawNeighbors
            // receives the positions from before the move.
            var oldlocations = new List<Point>();
            foreach (var pnt in line.BasePoints) oldlocations.Add(pnt);

            line.OffsetAllBasePoints(horizontalChange, verticalChange);

            line.OffsetAndRedrawNeighbors(oldlocations, horizontalChange , verticalChange);
        }

        void ZOIThumb_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e) {
            var thumb = sender as Thumb;
            if (thumb == null) return;
            var line = thumb.DataContext as HittestableLineVM;
            if (line == null) return;

            // The thumb's translation goes back to zero because the move is now held in the line's
            // base points, and the draw points and shape are rebuilt from them.
            var trans = new TranslateTransform(0, 0);
            thumb.RenderTransform = trans;

            line.CreateDrawPoints();
            line.RedrawShape();
        }
    }
}
