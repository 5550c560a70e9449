/*
 * Maximizes a revealer by calling its Maximize method; the command records no undo state and
 * always reports success, whatever the revealer does.
 */
using System.Reflection;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core.Interface;

namespace Depiction.VisualModel.Command.RevealerCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class MaximizeRevealerCommand : AbstractBaseCommand
    {
        private readonly IRevealer revealerToMaximize;

        public MaximizeRevealerCommand(IRevealer RevealerToMaximize)
        {
            revealerToMaximize = RevealerToMaximize;
        }

        protected override CommandResult Execute()
        {
            revealerToMaximize.Maximize();
            return new CommandResult(true);
        }
    }
}
