/*
 * Collects the errors the program handles (ExceptionHandler.OnErrorHandled, from any thread) and,
 * polled on the main window's dispatcher, offers the user to send them as one bug report
 * (BugSubmitterActions, which files it through BugFactory).
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;

namespace Depiction.VisualModel.DialogActions
{
    public class FogBugzPoller
    {
        private readonly Window owner;
        private readonly List<Exception> handledErrors = new List<Exception>();
        private readonly DispatcherTimer timer;
        private bool showing;

        public FogBugzPoller(Window owner)
        {
            this.owner = owner;
            timer = new DispatcherTimer(TimeSpan.FromSeconds(2), DispatcherPriority.Background, Poll, owner.Dispatcher);
            timer.Start();
        }

        public void OnErrorHandled(Exception exception)
        {
            lock (handledErrors) handledErrors.Add(exception);
        }

        private void Poll(object sender, EventArgs e)
        {
            Exception[] errors;
            lock (handledErrors)
            {
                if (showing || handledErrors.Count == 0) return;
                errors = handledErrors.ToArray();
                handledErrors.Clear();
            }
            showing = true;
            try
            {
                new BugSubmitterActions(errors).ShowBugSubmitter(owner);
            }
            finally
            {
                showing = false;
            }
        }

        public void Terminate()
        {
            timer.Stop();
        }
    }
}
