/*
 * Wires the copy-to-library panel's Save by adding a CommandBinding to the panel's own bindings,
 * so the routed command is handled only where it reaches that panel. Save is enabled only while
 * the panel holds an IElementInternal and a non-empty type name. On execution the librarian copies
 * the element. A failure sends a notification and leaves the panel open with its entries, while
 * success clears the element and hides the panel.
 */
using System.Windows.Input;
using Depiction.API;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using Depiction.UIElements.CustomControls;

namespace Depiction.VisualModel.UserControlActions
{
    /// <summary>
    /// The copy-to-library panel's Save: the element it was opened on (CopyElementToLibraryCommand)
    /// becomes a new element type of the user's library under the name, author and description given.
    /// </summary>
    public class CopyElementToLibraryActions
    {
        /// <summary>
        /// The panel this instance serves. Every value Save reads comes from its properties.
        /// </summary>
        private readonly CopyElementToLibrary copyElementToLibrary;

        public CopyElementToLibraryActions(CopyElementToLibrary copyElementToLibrary)
        {
            this.copyElementToLibrary = copyElementToLibrary;
            var saveBinding = new CommandBinding(CopyElementToLibrary.SaveCommand);
            saveBinding.CanExecute += save_CanExecute;
            saveBinding.Executed += save_Executed;
            copyElementToLibrary.CommandBindings.Add(saveBinding);
        }

        private void save_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A null element, or one that is not IElementInternal, keeps Save disabled. The cast
            // in save_Executed depends on that.
            e.CanExecute = copyElementToLibrary.ElementToSave is IElementInternal &&
                           !string.IsNullOrEmpty(copyElementToLibrary.NewElementTypeName);
        }

        private void save_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var result = ElementLibrarian.CopyElementToLibrary((IElementInternal)copyElementToLibrary.ElementToSave,
                                                               copyElementToLibrary.NewElementTypeName,
                                                               copyElementToLibrary.Author, copyElementToLibrary.Description);
            if (!result.Succeeded)
            {
                // Uses the exception's message when the librarian reports one, otherwise a fixed
                // sentence.
                DepictionAccess.NotificationService.SendNotification(result.Exception == null ? "The element could not be copied to the library." : result.Exception.Message);
                return;
            }
            // With the element cleared, save_CanExecute disables Save again.
            copyElementToLibrary.ElementToSave = null;
            copyElementToLibrary.IsShown = false;
        }
    }
}
