/*
 * Base of the program's commands: ExecuteCommand runs the command's Execute with the busy cursor
 * shown, and tells the user when it fails.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.Core.Interface;

namespace Depiction.DomainModel.Entity
{
    public abstract class AbstractBaseCommand : IDelegateActionCommand
    {
        public static readonly BusyCursorManager BusyCursorManager = new BusyCursorManager(ShowBusyCursor);

        public string DisplayName { get; set; }

        protected abstract CommandResult Execute();

        /// <summary>
        /// Whether the busy cursor shows while the command runs; a command that waits for the user
        /// does without it.
        /// </summary>
        protected virtual bool ShowsBusyCursor
        {
            get { return true; }
        }

        public CommandResult ExecuteCommand()
        {
            return ExecuteCommand(true);
        }

        public CommandResult ExecuteCommand(bool shouldShowMessage)
        {
            DomainAccess.CommandLogger.LogCommand(GetType().Name);
            if (ShowsBusyCursor) BusyCursorManager.SetBusy();
            try
            {
                var result = Execute();
                if (shouldShowMessage && result != null && !result.Succeeded && result.Exception != null)
                    DepictionAccess.NotificationService.SendNotification(result.Exception.Message);
                return result;
            }
            finally
            {
                if (ShowsBusyCursor) BusyCursorManager.ReleaseBusy();
            }
        }

        private static void ShowBusyCursor(bool busy)
        {
            var application = Application.Current;
            if (application == null) return;
            if (!application.Dispatcher.CheckAccess())
            {
                application.Dispatcher.BeginInvoke(new Action<bool>(ShowBusyCursor), busy);
                return;
            }
            Mouse.OverrideCursor = busy ? Cursors.Wait : null;
        }
    }
}
