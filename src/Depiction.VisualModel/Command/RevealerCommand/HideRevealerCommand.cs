/*
 * Hides a revealer by setting its RevealerVisible flag to false; unlike deletion, it records no
 * undo state, and the command always reports success.
 */
using System.Reflection;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core.Interface;

namespace Depiction.VisualModel.Command.RevealerCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class HideRevealerCommand : AbstractBaseCommand
    {
        private readonly IRevealer revealer;
        public HideRevealerCommand(IRevealer rev)
        {
            revealer = rev;
        }
        protected override CommandResult Execute()
        {
            revealer.RevealerVisible = false;
            return new CommandResult(true);
        }
    }
}
