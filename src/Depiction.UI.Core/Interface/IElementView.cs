/*
 * The view side of an element, as the map displayers see it: brought to the front while it is
 * being edited, clicked, hidden from a layer, shown as a preview while it is being placed, and
 * its label shown.
 */
using System;
using System.Windows;

namespace Depiction.UI.Core.Interface
{
    public interface IElementView
    {
        void ElementToFront();
        void ElementToNormal();
        void RunClickActionsOnElement(Point clickPosition);
        bool IsElementPreview { get; set; }
        ILabelElement LabelElement { get; }
        /// <summary>Takes the element off the layer whose canvas has the given id.</summary>
        void Hide(string canvasGuid);
        /// <summary>Raised with the label to show (and whether to show it whatever else shows); the layer answers whether it did.</summary>
        event Func<ILabelElement, bool, bool> LabelShown;
    }
}
