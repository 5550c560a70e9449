/*
 * The program's message box: a question or notice with the product's buttons, owned by the
 * window it is about when one is given.
 */
using System.Windows;

namespace Depiction.UI.Core
{
    public static class DepictionMessageBox
    {
        public static MessageBoxResult Show(string message, string title, MessageBoxButton buttons)
        {
            return Show(Application.Current == null ? null : Application.Current.MainWindow, message, title, buttons);
        }

        public static MessageBoxResult Show(Window owner, string message, string title)
        {
            return Show(owner, message, title, MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(Window owner, string message, string title, MessageBoxButton buttons)
        {
            return ShowInTaskBarModal(owner, message, title, buttons, MessageBoxImage.None, MessageBoxResult.None);
        }

        /// <summary>
        /// Modal to the owner when there is one; before the main window exists (licence checks)
        /// the box stands alone, so it shows in the task bar.
        /// </summary>
        public static MessageBoxResult ShowInTaskBarModal(Window owner, string message, string title, MessageBoxButton buttons, MessageBoxImage image, MessageBoxResult defaultResult)
        {
            if (owner != null && owner.IsLoaded)
                return MessageBox.Show(owner, message, title, buttons, image, defaultResult);
            return MessageBox.Show(message, title, buttons, image, defaultResult);
        }
    }
}
