using System.Windows.Controls;
using Depiction.Core;
using Depiction.VisualModel.DialogActions;
using Depiction.VisualModel.UserControlActions;

namespace Depiction.VisualModel.Entity
{
    /// <summary>
    /// The main window's toolbar and panel actions, which the commands reach after the window is up
    /// (DepictionWindowActions fills it in when the window has loaded).
    /// </summary>
    public class TempVisualElementHolder
    {
        public ListBox ElementsToolbar { get; set; }
        public ManageContentActions ManageContentActions { get; set; }
        public NavigationControlActions NavigationControlActions { get; set; }
        public DisplayContentActions DisplayContentActions { get; set; }
        public CopyElementToLibraryActions CopyElementToLibraryActions { get; set; }
        public SendToEmailActions SendToEmailActions { get; set; }
        public DepictionWindowActions DepictionWindowActions { get; set; }

        /// <summary>
        /// After a story is loaded or a new one started: the toolbar offers the element types of the
        /// story's library and the manage-content panel lists the story's elements.
        /// </summary>
        public void AttachElementsToControls()
        {
            if (ElementsToolbar != null && CommonData.ElementLibrarian != null)
                ElementsToolbar.ItemsSource = CommonData.ElementLibrarian.ElementsPlaceableByMouse();
            if (ManageContentActions != null)
                ManageContentActions.SetManageContentElements();
        }
    }
}
