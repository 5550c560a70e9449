using System.Windows;
using Depiction.UI.Core;
using Depiction.UI.Core.Interface;

namespace Depiction.VisualModel.UtilityMessageBox
{
    /// <summary>
    /// Asks the user a yes-or-no question in the program's message box.
    /// </summary>
    public class Confirmer : IConfirmer
    {
        public bool Confirm(string title, string message)
        {
            return DepictionMessageBox.Show(message, title, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }
    }
}
