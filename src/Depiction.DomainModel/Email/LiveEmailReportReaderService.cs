/*
 * Runs the story's live-report readers: each is polled in turn on a background thread, every
 * PollInterval, until it is cancelled or the service stops.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Depiction.API;
using Depiction.Core.Interface;
using Depiction.UI.Core.Interface;

namespace Depiction.DataAdapter.Access.Email
{
    public class LiveEmailReportReaderService : ILiveEmailReportReaderService
    {
        private readonly LiveEmailReportReaderFactory factory;
        private readonly List<LiveEmailReportReader> readers = new List<LiveEmailReportReader>();
        private readonly AutoResetEvent wake = new AutoResetEvent(false);
        private volatile Thread poller;

        public LiveEmailReportReaderService(LiveEmailReportReaderFactory factory)
        {
            this.factory = factory;
            PollInterval = TimeSpan.FromMinutes(1);
        }

        public TimeSpan PollInterval { get; set; }
        public bool IsRunning { get { return poller != null; } }
        public bool IsStopping { get; private set; }

        public event Action<IDataRequestViewInternal> LiveEmailReportReaderAdded;
        public event Action<IDataRequestViewInternal> LiveEmailReportReaderRemoved;

        public bool AddEmailReportReader(string UserName, string Password, string Pop3Server, bool useSSL, string elementType)
        {
            var reader = factory.CreateReader(UserName, Password, Pop3Server, useSSL, elementType);
            reader.Canceled += Remove;
            lock (readers) readers.Add(reader);
            LiveEmailReportReaderAdded?.Invoke(reader);
            wake.Set();
            return true;
        }

        private void Remove(LiveEmailReportReader reader)
        {
            bool removed;
            lock (readers) removed = readers.Remove(reader);
            if (removed) LiveEmailReportReaderRemoved?.Invoke(reader);
        }

        public void Start()
        {
            if (IsRunning) return;
            IsStopping = false;
            poller = new Thread(Poll) { IsBackground = true, Name = "Live e-mail reports" };
            poller.Start();
        }

        /// <summary>
        /// Cancels every reader and ends the polling without waiting for it: a poll under way may be
        /// waiting for the caller's (the window's) thread; it ends once that read is done.
        /// </summary>
        public void Stop()
        {
            IsStopping = true;
            LiveEmailReportReader[] running;
            lock (readers) running = readers.ToArray();
            foreach (var reader in running) reader.Cancel();
            poller = null;
            wake.Set();
            IsStopping = false;
        }

        private void Poll()
        {
            // a later Start polls on a thread of its own; this one ends when it is no longer the service's
            while (poller == Thread.CurrentThread)
            {
                LiveEmailReportReader[] running;
                lock (readers) running = readers.ToArray();
                foreach (var reader in running)
                {
                    if (poller != Thread.CurrentThread || reader.IsCanceled) continue;
                    try
                    {
                        reader.ReadIntoStory();
                    }
                    catch (Exception ex)
                    {
                        DepictionAccess.NotificationService.WriteToLog(reader.ToolTipText, ex);
                    }
                }
                wake.WaitOne(PollInterval);
            }
        }
    }
}
