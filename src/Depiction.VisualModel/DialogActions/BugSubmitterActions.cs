/*
 * Shows the bug-report dialog and sends what the user submits. The constructor creates the dialog
 * and wires its two buttons. ShowBugSubmitter builds a report from the application's visual data,
 * the story, system information, version, stack traces of the given exceptions and the command
 * log, then shows the dialog modally. When Send is clicked, the dialog's current error text is
 * submitted together with the user's email and description.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows;
using Depiction.API.ValueObject;
using Depiction.Utility;
using Depiction.UIElements.Dialog;
using Depiction.VisualModel.Factory;

namespace Depiction.VisualModel.DialogActions
{
    public class BugSubmitterActions
    {
        private readonly Exception[] exceptionsThatOccurred;
        private readonly BugSubmitter mainDialog;

        public BugSubmitterActions(Exception[] ExceptionsThatOccurred)
        {
            exceptionsThatOccurred = ExceptionsThatOccurred;
            mainDialog = new BugSubmitter();
            mainDialog.btnDontSend.Click += btnDontSend_Click;
            mainDialog.btnSendReport.Click += btnSendReport_Click;
        }

        public void ShowBugSubmitter(Window owner)
        {
            string sLogs = string.Empty;
            foreach (string sLog in DomainModel.DomainAccess.CommandLogger.Log)
            {
                // Each logged command goes on its own line, in the order the logger returns them.
                sLogs += sLog + Environment.NewLine;
            }
            
            string errorMessage = string.Format("\r\n{0}\r\n\r\n{1}\r\n\r\n{2}\r\n\r\nApplication version: {3} (build {4})\r\n\r\nStack Trace:\r\n\r\n{5}\r\n\r\nLast Run Commands:\r\n{6}",
                DomainModel.DomainAccess.VisualData, Core.CommonData.Story,
                SystemStateGatherer.GetSystemInformation(), VersionInfo.FullVersion(DomainModel.DomainAccess.IsTrialMode), VersionInfo.BuildNumber, GetExceptionsStackTrace(exceptionsThatOccurred), sLogs);

            // With an empty exception array the report text is built but not placed in the dialog,
            // so the error message sent later is whatever the dialog holds by default.
            if (exceptionsThatOccurred.Length > 0)//not true when user does bug report from help menu
                mainDialog.ErrorMessage = errorMessage;

            mainDialog.Owner = owner;
            mainDialog.ShowDialog();
        }

        /// <summary>
        /// Each exception's trace is set off by blank lines and followed by an "End of exception"
        /// marker; an empty collection yields an empty string.
        /// </summary>
        private static string GetExceptionsStackTrace(IEnumerable<Exception> exceptions)
        {
            var sb = new StringBuilder();
            foreach (Exception exception in exceptions)
            {
                sb.AppendLine();
                sb.Append(GetStackTrace(exception));
                sb.AppendLine();
                sb.AppendLine("End of exception");
            }

            return sb.ToString();
        }
        
        private static string GetStackTrace(Exception ex)
        {
            var sb = new StringBuilder();

            // Passing true asks for file and line information. Where it is not available,
            // GetFileName returns null, which adds nothing to the line, and GetFileLineNumber
            // returns 0.
            var exStackTrace = new StackTrace(ex, true);
            StackFrame[] exFrames = exStackTrace.GetFrames();


            sb.AppendLine(ex.Message);
            if (exFrames != null)
            {
                foreach (StackFrame frame in exFrames)
                {
                    sb.AppendLine(frame.GetFileName() + ": " + frame.GetMethod() + ": " + frame.GetFileLineNumber());
                }
            }

            // Recurses into the inner exception, so an exception with one inner exception produces
            // its own message and frames, a blank line, then the inner message and frames.
            if (ex.InnerException != null)
                sb.Append("\r\n\r\n" + GetStackTrace(ex.InnerException));

            return sb.ToString();
        }

        private void btnSendReport_Click(object sender, RoutedEventArgs e)
        {
            // Sends the error text as the dialog holds it at click time, not the string that was
            // built in ShowBugSubmitter.
            BugFactory.SubmitBug(mainDialog.ErrorMessage, mainDialog.txtEmail.Text, mainDialog.txtWhatWereYouDoing.Text);
            mainDialog.Close();
        }

        private void btnDontSend_Click(object sender, RoutedEventArgs e)
        {
            mainDialog.Close();
        }
    }
}
