/*
 * A layer of the map that shows elements: the backdrop or a revealer.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Depiction.API.Interface;

namespace Depiction.UI.Core.Interface
{
    /// <summary>
    /// Annotations are passed as IAnnotationElement, which carries its own text and a draggable
    /// pixel location, instead of as IElement.
    /// </summary>
    public interface IElementDisplayer
    {
        string FriendlyName { get; set; }
        bool VisualSetupComplete { get; }
        ReadOnlyCollection<IElement> GetElements();
        /// <summary>
        /// ElementViewModel reads its backdrop and revealer check boxes from this. Ticking a box
        /// calls AddElements with a one-element array, and unticking it calls RemoveElements the
        /// same way.
        /// </summary>
        bool ContainsElement(IElement element);
        void AddElements(IEnumerable<IElement> elements);
        void RemoveElements(IEnumerable<IElement> elements);
        void AddElementVisuals(IEnumerable<IElement> elements);
        void RemoveElementVisuals(IEnumerable<IElement> elements);
        void AddAnnotation(IAnnotationElement annotation);
        void DeleteAnnotation(IAnnotationElement annotation);
        void CreateCanvasItemsControl();
        void AttachCollectionsToItemsControlsForVisuals();
        void PlaceDepictionCanvasOnParent(Panel parent);
        void RemoveDepictionCanvasFromParent();
    }
}
