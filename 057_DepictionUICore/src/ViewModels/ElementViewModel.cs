/*
 * An element, an element type or a data-source command as the panels list them: its names, tags
 * and properties, and whether the user has picked it to act on (in a list, on the backdrop, or in
 * the revealer selected now).
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Depiction.API.Interface;
using Depiction.UI.Core.Interface;
using Depiction.UI.Core.ValueObject;

namespace Depiction.UI.Core.ViewModels
{
    public class ElementViewModel : NotifyPropertyChangedBase
    {
        private readonly Dictionary<IRevealer, bool?> actOnRevealer = new Dictionary<IRevealer, bool?>();
        private string name;
        private string description;
        private ObservableCollection<Tag> tags = new ObservableCollection<Tag>();
        private ObservableCollection<object> properties;
        private bool? actOn = false;
        private bool? actOnBackdrop = false;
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

        public bool? ActOnBackdrop
        {
            get { return actOnBackdrop; }
            set { actOnBackdrop = value; NotifyPropertyChanged("ActOnBackdrop"); }
        }

        /// <summary>
        /// Kept for each revealer; reads and writes the choice for UIAccess.CurrentRevealer.
        /// </summary>
        public bool? ActOnRevealer
        {
            get
            {
                bool? value;
                var revealer = UIAccess.CurrentRevealer;
                return revealer != null && actOnRevealer.TryGetValue(revealer, out value) ? value : false;
            }
            set
            {
                if (UIAccess.CurrentRevealer == null) return;
                actOnRevealer[UIAccess.CurrentRevealer] = value;
                NotifyPropertyChanged("ActOnRevealer");
            }
        }
    }
}
