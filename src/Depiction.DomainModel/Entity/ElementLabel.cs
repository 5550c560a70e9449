/*
 * The label an element shows on the map (IElement.CreateLabel): the label layer's template shows
 * the element's LabelData in a box of its LabelWidth and LabelHeight, beside the element, and the
 * label moves with it.
 */
using System.ComponentModel;
using System.Windows;
using Depiction.UI.Core.Interface;

namespace Depiction.DomainModel.Entity
{
    public class ElementLabel : ILabelElement, INotifyPropertyChanged
    {
        public ElementLabel(BaseElement element)
        {
            Element = element;
            element.PropertyChanged += (sender, e) =>
                                           {
                                               if (e.PropertyName == "PixelLocation" && PropertyChanged != null)
                                                   PropertyChanged(this, e);
                                           };
        }

        public BaseElement Element { get; private set; }

        public string ParentElementKey { get { return Element.ElementKey; } }

        /// <summary>
        /// Where the label stands on the world canvas: at its element.
        /// </summary>
        public Point PixelLocation { get { return Element.PixelLocation; } }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
