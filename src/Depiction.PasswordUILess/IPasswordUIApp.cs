/*
 * Exposes one event that carries a chosen user name and password.
 */
using System;

namespace Depiction.PasswordUILess
{
	#region IPasswordUIApp
	public interface IPasswordUIApp
	{
		event EventHandler<PasswordUserNameEventArgs> UserNamePasswordSet;
	}
	#endregion
}
