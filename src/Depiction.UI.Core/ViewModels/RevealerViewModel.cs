/*
 * A revealer as the display-content panel lists it.
 */
using System.Collections.ObjectModel;
using Depiction.UI.Core.Interface;

namespace Depiction.UI.Core.ViewModels
{
    public class RevealerViewModel : NotifyPropertyChangedBase
    {
        public IRevealer Revealer { get; set; }
        public ObservableCollection<Tag> Tags { get; set; }
    }
}
