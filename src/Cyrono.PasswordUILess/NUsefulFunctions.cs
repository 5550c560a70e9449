using System;

namespace Cyrono.PasswordUILess
{
	public abstract class PasswordUserNameEventArgs : EventArgs {
		public abstract string UserName { get; }
		public abstract string Password { get; }
	}

	/// <summary>
	/// Interface implemented by the hosting app to deal with communucation from the password UI.
	/// </summary>
	public interface IPasswordUIApp {
		event EventHandler<PasswordUserNameEventArgs> UserNamePasswordSet;
	}

	/// <summary>
	/// Interface that defines the API for a password interface
	/// </summary>
	public interface IPasswordUILess {
		string Name { get; }
		string Description { get; }
		bool IsPasswordCorrect { get; }
		void Initialize(IPasswordUIApp appUI, out string userName, out string password, string encryptyingString);
	}

}
