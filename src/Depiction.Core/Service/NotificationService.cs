/*
 * The program's notifications: messages listed in the main window's alert area (some removing
 * themselves after a while), message boxes, and the log file Depiction.log in the application
 * data folder.
 */
using System;
using System.IO;
using System.Windows;
using Depiction.API;
using Depiction.API.Entity;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.UI.Core;

namespace Depiction.Core.Service
{
    /// <summary>
    /// Every SendNotification overload ends in the first one, which lists the message in Messages
    /// and appends it to the log. The dialog overloads log the text first and then block on a
    /// message box until the user answers.
    /// </summary>
    public class NotificationService : INotificationService
    {
        /// <summary>
        /// Appends from any thread that shares this instance are serialized, so lines written at
        /// the same moment do not collide on the log file.
        /// </summary>
        private readonly object logLock = new object();

        public NotificationService()
        {
            Messages = new ThreadSafeObservableCollection<INotificationMessage>();
        }

        public ThreadSafeObservableCollection<INotificationMessage> Messages { get; private set; }

        public void SendNotification(string message)
        {
            Messages.Add(new NotificationMessage(message));
            WriteToLog(message);
        }

        public void SendNotification(string message, int seconds)
        {
            Messages.Add(new NotificationMessage(message, seconds));
            WriteToLog(message);
        }

        public void SendNotification(string message, CommandResult result)
        {
            // Only the exception's Message is added, after a colon. For example, "Saving failed"
            // with an exception whose message is "Access denied" gives "Saving failed: Access
            // denied". A null result, or one without an exception, sends the message unchanged.
            SendNotification(result == null || result.Exception == null ? message : message + ": " + result.Exception.Message);
        }

        public void SendCouldNotGetDataNotification(SourceType sourceType, string sourceName)
        {
            SendNotification(string.Format("Could not get data from {0} ({1}).", sourceName, sourceType));
        }

        public object SendNotificationDialogAndGetResult(SendNotificationDialogAndGetResultParams sendNotificationDialogAndGetResultParams)
        {
            // The parameter object's ToString text becomes the message. The returned
            // MessageBoxResult is handed back boxed as object.
            return SendNotificationDialog(sendNotificationDialogAndGetResultParams.ToString());
        }

        public MessageBoxResult SendNotificationDialog(string htmlMessage)
        {
            // Uses the product name as the caption and an OK button.
            return SendNotificationDialog(htmlMessage, UIAccess.Product.ProductName);
        }

        public MessageBoxResult SendNotificationDialog(string htmlMessage, string caption)
        {
            return SendNotificationDialog(htmlMessage, caption, MessageBoxButton.OK);
        }

        public MessageBoxResult SendNotificationDialog(Window owner, string htmlMessage, string caption)
        {
            WriteToLog(htmlMessage);
            // A null owner shows the box without an owner window.
            return owner == null ? MessageBox.Show(htmlMessage, caption) : MessageBox.Show(owner, htmlMessage, caption);
        }

        public MessageBoxResult SendNotificationDialog(string htmlMessage, string caption, MessageBoxButton buttonOptions)
        {
            WriteToLog(htmlMessage);
            return MessageBox.Show(htmlMessage, caption, buttonOptions);
        }

        public void Remove(INotificationMessage message)
        {
            Messages.Remove(message);
        }

        public void Clear()
        {
            Messages.Clear();
        }

        public void WriteToLog(string message)
        {
            WriteToLog(message, null);
        }

        public void WriteToLog(string message, Exception ex)
        {
            // The line is built before taking the lock, so formatting does not hold it up. It is
            // "u"-pattern time, message and newline. With an exception, the exception's full
            // ToString text (type, message and stack trace) and another newline follow.
            var line = string.Format("{0:u} {1}{2}{3}", DateTime.Now, message, Environment.NewLine, ex == null ? string.Empty : ex + Environment.NewLine);
            lock (logLock)
            {
                try
                {
                    // The folder is created on every write, so the first write succeeds even
                    // before the folder exists. CreateDirectory does nothing when the folder is
                    // already there. AppendAllText creates Depiction.log if it is absent. Only
                    // IOException is swallowed; any other exception reaches the caller.
                    var folder = DepictionAccess.ApplicationPathService.AppdataDirectoryPath;
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "Depiction.log"), line);
                }
                catch (IOException)
                {
                    // The log is best effort: a locked or missing folder does not stop the program.
                }
            }
        }
    }
}
