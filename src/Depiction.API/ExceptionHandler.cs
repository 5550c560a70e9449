/*
 * Reports a caught exception: it always goes to the log, to the user as a notification when
 * notifyUser is set (a message given with it is always shown), and to whoever listens to
 * OnErrorHandled (the bug-report poller).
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

        public static void HandleException(string message, Exception exception)
        {
            HandleException(message, exception, true);
        }

        /// <summary>The exception's message followed by those of its inner exceptions.</summary>
        public static string MessageFromExceptionAndInnerException(this Exception exception)
        {
            var message = exception.Message;
            for (var inner = exception.InnerException; inner != null; inner = inner.InnerException)
                message += Environment.NewLine + inner.Message;
            return message;
        }
    }
}
