/*
 * Carries the outcome of a command: a success flag, an optional exception and an optional result
 * object, set by whichever constructor is used.
 */
using System;

namespace Depiction.API.ValueObject
{
    /// <summary>
    /// Class to relate results of executing an ICommand.
    /// </summary>
	public class CommandResult
	{
		bool succeeded;
		Exception exception;
		object returnableResult;

        public CommandResult(bool Succeeded, string Message)
        {
            this.Succeeded = Succeeded;
            // A message is stored by wrapping it in a new Exception, so the text is read back from
            // Exception.Message.
            this.Exception = new Exception(Message);
        }

        public CommandResult(bool Succeeded, object ReturnResult)
        {
            this.Succeeded = Succeeded;
            this.ReturnableResult = ReturnResult;
        }

        public CommandResult(bool Succeeded)
        {
            this.Succeeded = Succeeded;
        }

        public bool Succeeded { get => succeeded; set => succeeded = value; }

        public Exception Exception { get => exception; set => exception = value; }

        public object ReturnableResult { get => returnableResult; set => returnableResult = value; }
    }
}
