/*
 * The commands of the main window's menus and screens; the main window's actions bind them.
 */
using System.Windows.Input;

namespace Depiction.UIElements.CommandAccess
{
    /// <summary>
    /// Each command holds only its display text and name; what it does comes from the
    /// CommandBindings that handle it. Both OpenHelpCommand and DisplayHelpManagerCommand show the
    /// text "Help", so bindings must use the field, not the text, to tell them apart.
    /// </summary>
    public static class DepictionRoutedCommands
    {
        /// <summary>
        /// Gives every command this class as its owner type, so each command is created in one
        /// place with the same arguments in the same order: the text shown first, then the name.
        /// </summary>
        private static RoutedUICommand Make(string text, string name)
        {
            return new RoutedUICommand(text, name, typeof(DepictionRoutedCommands));
        }

        /// <summary>
        /// These are static readonly fields, so each command is a single instance for the whole
        /// process. A handler and a button refer to the same object and a binding matches it by
        /// reference.
        /// </summary>
        public static readonly RoutedUICommand StartNewStoryFromLocationCommand = Make("Go to location", "StartNewStoryFromLocation");
        public static readonly RoutedUICommand StartNewStoryFromMapCommand = Make("Start from map", "StartNewStoryFromMap");
        public static readonly RoutedUICommand ShowMainMapScreen = Make("Next", "ShowMainMapScreen");
        public static readonly RoutedUICommand BackToIWouldLikeToScreen = Make("Back", "BackToIWouldLikeToScreen");
        public static readonly RoutedUICommand ToSampleDepictionScreen = Make("Open a sample", "ToSampleDepictionScreen");
        public static readonly RoutedUICommand LoadStoryCommand = Make("Open", "LoadStory");
        public static readonly RoutedUICommand PublishToWeb = Make("Publish to web", "PublishToWeb");
        public static readonly RoutedUICommand TipControl = Make("Tips", "TipControl");
        public static readonly RoutedUICommand OpenHelpCommand = Make("Help", "OpenHelp");
        public static readonly RoutedUICommand SettingsCommand = Make("Settings", "Settings");
        public static readonly RoutedUICommand ExitCommand = Make("Exit", "Exit");
        public static readonly RoutedUICommand TutorialsCommand = Make("Tutorials", "Tutorials");
        public static readonly RoutedUICommand AboutCommand = Make("About", "About");
        public static readonly RoutedUICommand UpdateCommand = Make("Check for updates", "Update");
        public static readonly RoutedUICommand StartUpdateProgramCommand = Make("Update now", "StartUpdateProgram");
        public static readonly RoutedUICommand DisplayDepictionMenuCommand = Make("Menu", "DisplayDepictionMenu");
        public static readonly RoutedUICommand DisplayAddContentCommand = Make("Add content", "DisplayAddContent");
        public static readonly RoutedUICommand DisplayContentCommand = Make("Display content", "DisplayContent");
        public static readonly RoutedUICommand DisplayManageContentCommand = Make("Manage content", "DisplayManageContent");
        public static readonly RoutedUICommand DisplayInteractionsCommand = Make("Interactions", "DisplayInteractions");
        public static readonly RoutedUICommand DisplayFileManagerCommand = Make("File", "DisplayFileManager");
        public static readonly RoutedUICommand DisplayHelpManagerCommand = Make("Help", "DisplayHelpManager");
        public static readonly RoutedUICommand QuickstartInfoCommand = Make("About this source", "QuickstartInfo");
        public static readonly RoutedUICommand LicensingCommand = Make("License", "Licensing");
        public static readonly RoutedUICommand DeactivateLicenseCommand = Make("Deactivate license", "DeactivateLicense");
        public static readonly RoutedUICommand RenewLicenseCommand = Make("Renew license", "RenewLicense");
        public static readonly RoutedUICommand OtherDeleteRevealerCommand = Make("Delete revealer", "OtherDeleteRevealer");
        public static readonly RoutedUICommand EditElementsCommand = Make("Edit properties", "EditElements");
    }
}
