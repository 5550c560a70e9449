/*
 * An item of a list the user picks from, with whether it is picked.
 */
using Depiction.UI.Core.Interface;

namespace Depiction.UI.Core.ViewModels
{
    public class Selector<T> : NotifyPropertyChangedBase
    {
        private bool? isSelected = false;
        private T target;

        public bool? IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; NotifyPropertyChanged("IsSelected"); }
        }

        public T Target
        {
            get { return target; }
            set { target = value; NotifyPropertyChanged("Target"); }
        }
    }
}
