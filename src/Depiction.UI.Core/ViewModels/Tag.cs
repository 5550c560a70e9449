/*
 * One tag of an element as a panel lists it; Delete marks it for removal when the changes apply.
 */
using Depiction.UI.Core.Interface;

namespace Depiction.UI.Core.ViewModels
{
    public class Tag : NotifyPropertyChangedBase
    {
        private string name;
        private bool delete;

        public string Name
        {
            get { return name; }
            set { name = value; NotifyPropertyChanged("Name"); }
        }

        public bool Delete
        {
            get { return delete; }
            set { delete = value; NotifyPropertyChanged("Delete"); }
        }
    }
}
