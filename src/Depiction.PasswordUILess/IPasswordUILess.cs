using System.AddIn.Pipeline;
namespace Depiction.PasswordUILess
{
	#region IPasswordUI
	[AddInBase]
	public interface IPasswordUILess
	{
		#region Properties
		/// <summary>
		/// The name of this IPasswordUILess
		/// </summary>
		string Name { get; }

		/// <summary>
		/// A description of this IPasswordUILess
		/// </summary>
		string Description { get; }

		/// <summary>
		/// True if the user pressed 'Ok' with the correct password
		/// </summary>
		bool IsPasswordCorrect { get; }
		#endregion

		#region Methods
		/// <summary>
		/// This method is called after this AddIn is selected to handle login and password creation
		/// You need to use the event handlers on the 'appUI' to set the user name and password 
		/// in the implementation of this function.
		/// At this point the implementation of this interface
		/// is free to make a login window, display a message, or do nothing.
		/// </summary>
		/// <param name="appUI">The UI for this Addins</param>
		/// <param name="userName">the selected user name</param>
		/// <param name="password">the selected password</param>
		/// <param name="encryptyingString">This string can be used to salt the users password</param>
		void Initialize(IPasswordUIApp appUI, out string userName, out string password,
			string encryptyingString);
		#endregion
	}
	#endregion
}
