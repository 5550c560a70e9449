/*
 * Holds a notification's text together with the local time it was created. The timed constructor
 * starts a dispatcher timer on the application's dispatcher; when it fires, the timer stops itself
 * and asks the shared notification service to remove this message.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Depiction.API;
using Depiction.API.Interface;

namespace Depiction.Core.Entity
{
	public class NotificationMessage : INotificationMessage
	{
		public NotificationMessage(string message)
		{
			Message = message;
			MessageDate = DateTime.Now;
		}

		public NotificationMessage(string message, int seconds)
		{
			Message = message;
			MessageDate = DateTime.Now;
			// The tick fires once after the given number of seconds (5 gives a five-second
			// lifetime), at ContextIdle priority so it waits behind higher-priority dispatcher
			// work.
			var timer = new DispatcherTimer(TimeSpan.FromSeconds(seconds), DispatcherPriority.ContextIdle, TimerExpired, Application.Current.Dispatcher);
			timer.Start();
		}

		private void TimerExpired(object sender, EventArgs e)
		{
			((DispatcherTimer)sender).Stop();
			DepictionAccess.NotificationService.Remove(this);
		}

		#region INotificationMessage Members

		public string Message { get; private set; }

		public DateTime MessageDate { get; private set; }

		#endregion

		public override string ToString()
		{
			return string.Format("{0}: {1}", MessageDate, Message);
		}
	}
}
