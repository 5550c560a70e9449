/*
 * Runs an IRepeatableRequest again and again on the calling thread until its Response reports
 * success or cancellation, TryCount attempts are spent, or Cancel is called. Attempts are spaced
 * more than RetryDelaySeconds apart by checking once a second. lastRequestTime persists across
 * Execute calls, while the attempt count restarts with each call.
 */
using System;
using System.Threading;
using Depiction.Core.Interface;

namespace Depiction.Core.Service
{
    public class RepeaterService
    {
        private readonly IRepeatableRequest request;

        public RepeaterService(IRepeatableRequest request, int tryCount)
        {
            this.request = request;
            TryCount = tryCount;
            RetryDelaySeconds = 10;
            // A count of zero or less means no practical limit: Int32.MaxValue attempts.
            if (tryCount <= 0)
            {
                TryCount = Int32.MaxValue;
            }
        }

        public RepeaterService(IRepeatableRequest request)
            : this(request,0)
        {
        }

        public int RetryDelaySeconds { get; set; }

        public int TryCount { get; set; }

        private bool IsCanceled { get; set; }

        private DateTime lastRequestTime = DateTime.MinValue;

        public void Execute()
        {
            int tryAttempt = 0;

            // request.Response is read on every pass, so it must be non-null before Execute runs.
            while (!request.Response.IsRequestCanceled && !request.Response.IsRequestSuccessful && (tryAttempt < TryCount))
            {
                if (IsCanceled)
                {
                    return;
                }

                DateTime nowTime = DateTime.Now;
                // The first attempt runs at once because lastRequestTime starts at
                // DateTime.MinValue. With the default of 10, a failure at t=0 is followed by
                // one-second sleeps, and the next attempt runs on the first check where more than
                // 10 seconds have passed. A delay of 0 retries back to back.
                if (RetryDelaySeconds == 0 || (nowTime - lastRequestTime).TotalSeconds > RetryDelaySeconds)
                {
                    lastRequestTime = nowTime;
                    tryAttempt++;
                    ExecuteRequest();
                }
                else
                {
                    Thread.Sleep(1000);
                }
            }
        }

        private void ExecuteRequest()
        {
            request.Execute();
        }

        /// <summary>
        /// The flag is never reset, so later Execute calls on this instance return on their first
        /// pass.
        /// </summary>
        public void Cancel()
        {
            IsCanceled = true;
            if (request != null)
            {
                request.Cancel();
            }
        }
    }
}
