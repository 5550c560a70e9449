/*
 * Abstract event data whose derived types supply a user name and password.
 */
using System;

namespace Depiction.PasswordUILess
{
	#region PasswordUserNameEventArgs
	public abstract class PasswordUserNameEventArgs : EventArgs
	{
		public abstract string UserName { get; }
		public abstract string Password { get; }
	}
	#endregion
}
