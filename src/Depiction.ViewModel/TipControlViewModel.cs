/*
 * Exposes the persisted flag that hides the tip control, and a command that sets that flag from
 * its bound parameter and saves it.
 */
using System.Windows.Input;
using Depiction.ViewModel.Properties;

namespace Depiction.ViewModel
{
    public class TipControlViewModel : ViewModelBase
    {
        private RelayCommand toggleDoNotShowCommand;

        public ICommand ToggleDoNotShowCommand
        {
            get
            {
                if (toggleDoNotShowCommand == null)
                    toggleDoNotShowCommand = new RelayCommand(ToggleDoNotShow);

                return toggleDoNotShowCommand;
            }
        }

        void ToggleDoNotShow(object parameter )
        {
            // The command parameter must be a boxed bool; null or any other type throws on the
            // cast before anything is saved.
            Settings.Default.DoNotShowTipControl = (bool)parameter;
            Settings.Default.Save();
        }

        public static bool DoNotShowTipControl
        {
            get { return Settings.Default.DoNotShowTipControl;}
        }
    }
}
