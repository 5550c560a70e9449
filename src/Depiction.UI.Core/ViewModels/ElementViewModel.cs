/*
 * An element, an element type or a data-source command as the panels list them: its names, tags
 * and properties, whether the user has picked it to act on in a list, and whether the backdrop or
 * the revealer selected now shows it (the display-content panel's check boxes).
 */
using System.Collections.ObjectModel;
using System.Windows.Media;
using Depiction.API.Interface;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.ValueObject;

namespace Depiction.UI.Core.ViewModels
{
    public class ElementViewModel : NotifyPropertyChangedBase
    {
        private string name;
        private string description;
        private ObservableCollection<Tag> tags = new ObservableCollection<Tag>();
        private ObservableCollection<object> properties;
        private bool? actOn = false;
        private bool isImage;

        public string Name
        {
            get { return name; }
            set { name = value; NotifyPropertyChanged("Name"); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; NotifyPropertyChanged("Description"); }
        }

        public IElement Element { get; set; }

        public string ElementType { get; set; }

        public SortPriority SortPriority { get; set; }

        /// <summary>
        /// The command a data-source entry runs when chosen.
        /// </summary>
        public object Command { get; set; }

        public ObservableCollection<Tag> Tags
        {
            get { return tags; }
            set { tags = value; NotifyPropertyChanged("Tags"); }
        }

        /// <summary>
        /// PropertyViewModels, or PropertyViewModelCollections for an element with children.
        /// </summary>
        public ObservableCollection<object> Properties
        {
            get { return properties; }
            set { properties = value; NotifyPropertyChanged("Properties"); }
        }

        public string HoverText
        {
            get { return Element == null ? Name ?? string.Empty : Element.HoverText ?? string.Empty; }
        }

        public ImageSource IconSource
        {
            get { return Element == null ? null : Element.IconSource; }
        }

        public bool IsImage
        {
            get { return isImage; }
            set { isImage = value; NotifyPropertyChanged("IsImage"); }
        }

        public bool? ActOn
        {
            get { return actOn; }
            set { actOn = value; NotifyPropertyChanged("ActOn"); }
        }

        /// <summary>
        /// Whether the backdrop (UIAccess.PrimaryDisplayer) shows the element; setting it adds the
        /// element to the backdrop or removes it.
        /// </summary>
        public bool? ActOnBackdrop
        {
            get { return Shows(UIAccess.PrimaryDisplayer); }
            set { Show(UIAccess.PrimaryDisplayer, value); NotifyPropertyChanged("ActOnBackdrop"); }
        }

        /// <summary>
        /// The same for the revealer selected now, UIAccess.CurrentRevealer.
        /// </summary>
        public bool? ActOnRevealer
        {
            get { return Shows(UIAccess.CurrentRevealer); }
            set { Show(UIAccess.CurrentRevealer, value); NotifyPropertyChanged("ActOnRevealer"); }
        }

        private bool? Shows(IElementDisplayer displayer)
        {
            return displayer != null && Element != null && displayer.ContainsElement(Element);
        }

        private void Show(IElementDisplayer displayer, bool? shown)
        {
            if (displayer == null || Element == null) return;
            var elements = new[] { Element };
            if (shown == true) displayer.AddElements(elements);
            else displayer.RemoveElements(elements);
        }
    }
}
