/*
 * A command with a settable display name that runs and returns a CommandResult, optionally showing
 * a message.
 */
using Depiction.API.ValueObject;

namespace Depiction.Core.Interface
{
    public interface IDelegateActionCommand
    {
        string DisplayName { get; set; }
        CommandResult ExecuteCommand();
        CommandResult ExecuteCommand(bool shouldShowMessage);
    }
}
