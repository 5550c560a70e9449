/*
 * Reports a caught exception: it always goes to the log, to the user as a notification when
 * notifyUser is set, and to whoever listens to OnErrorHandled (the bug-report poller).
 */
using System;

namespace Depiction.API
{
    public static class ExceptionHandler
    {
        public static event Action<Exception> OnErrorHandled;

        public static void HandleException(Exception exception, bool notifyUser)
        {
            HandleException(exception.Message, exception, notifyUser);
        }

        public static void HandleException(string message, Exception exception, bool notifyUser)
        {
            var notifications = DepictionAccess.NotificationService;
            notifications.WriteToLog(message, exception);
            if (notifyUser) notifications.SendNotification(message + ": " + exception.Message);
            OnErrorHandled?.Invoke(exception);
        }
    }
}
