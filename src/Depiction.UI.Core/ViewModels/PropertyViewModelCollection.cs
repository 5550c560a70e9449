/*
 * The properties of one element of a group (a parent or one of its children), listed under a title
 * in the properties dialog.
 */
using System.Collections.ObjectModel;
using Depiction.API.Interface;

namespace Depiction.UI.Core.ViewModels
{
    public class PropertyViewModelCollection
    {
        public PropertyViewModelCollection(string title, IElement element)
        {
            Title = title;
            Element = element;
            Items = new ObservableCollection<PropertyViewModel>();
        }

        public string Title { get; private set; }
        public IElement Element { get; private set; }
        public ObservableCollection<PropertyViewModel> Items { get; private set; }
        public int PropertyIndex { get; set; }

        public void Add(PropertyViewModel property)
        {
            Items.Add(property);
        }
    }
}
