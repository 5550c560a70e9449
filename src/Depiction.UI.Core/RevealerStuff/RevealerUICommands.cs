/*
 * The commands of a revealer's own buttons (hide, maximize, pin in place, change shape), with the
 * revealer as their parameter, and their bindings on the map.
 */
using System.Windows;
using System.Windows.Input;
using Depiction.UI.Core.Interface;

namespace Depiction.UI.Core.RevealerStuff
{
    public static class RevealerUICommands
    {
        public static readonly RoutedUICommand HideRevealer = new RoutedUICommand("Hide", "HideRevealer", typeof(RevealerUICommands));
        public static readonly RoutedUICommand MaximizeRevealer = new RoutedUICommand("Maximize", "MaximizeRevealer", typeof(RevealerUICommands));
        public static readonly RoutedUICommand ToggleMoveable = new RoutedUICommand("Pin or unpin", "ToggleMoveable", typeof(RevealerUICommands));
        public static readonly RoutedUICommand ToggleShape = new RoutedUICommand("Rectangle or circle", "ToggleShape", typeof(RevealerUICommands));

        /// <summary>
        /// Each command gets an executed handler built from Act and the shared CanAct. The commands
        /// are routed, so a button reaches these bindings only from inside target's element tree.
        /// </summary>
        public static void BindCommandsToWindow(UIElement target)
        {
            target.CommandBindings.Add(new CommandBinding(HideRevealer, (s, e) => Act(e, r => r.RevealerVisible = false), CanAct));
            target.CommandBindings.Add(new CommandBinding(MaximizeRevealer, (s, e) => Act(e, r => r.Maximize()), CanAct));
            // Both toggles read the current value and write its opposite, so each execution flips
            // between pinned and unpinned, or between rectangle and circle.
            target.CommandBindings.Add(new CommandBinding(ToggleMoveable, (s, e) => Act(e, r => r.Moveable = !r.Moveable), CanAct));
            target.CommandBindings.Add(new CommandBinding(ToggleShape, (s, e) => Act(e, r => r.RectShape = !r.RectShape), CanAct));
        }

        /// <summary>
        /// A parameter that is not an IRevealer, null included, leaves the event unhandled, so it
        /// keeps routing to bindings further up. Handled is set only after the action returns.
        /// </summary>
        private static void Act(ExecutedRoutedEventArgs e, System.Action<IRevealer> action)
        {
            var revealer = e.Parameter as IRevealer;
            if (revealer == null) return;
            action(revealer);
            e.Handled = true;
        }

        /// <summary>
        /// Disables the buttons whenever the command parameter is missing or of another type,
        /// matching the check in Act.
        /// </summary>
        private static void CanAct(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = e.Parameter is IRevealer;
        }
    }
}
