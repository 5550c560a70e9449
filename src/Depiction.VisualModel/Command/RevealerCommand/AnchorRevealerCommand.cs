/*
 * Anchors a revealer by setting its Moveable flag to false, and always reports success; this
 * command does not make the revealer movable again.
 */
using System.Reflection;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core.Interface;
using Microsoft.Win32;
using Depiction.API.ValueObject;

namespace Depiction.VisualModel.Command.RevealerCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    
    internal class AnchorRevealerCommand : AbstractBaseCommand
    {
        private readonly IRevealer revealer;

        public AnchorRevealerCommand(IRevealer rev)
        {
            revealer = rev;
        }

        protected override CommandResult Execute()
        {
            revealer.Moveable = false;
            return new CommandResult(true);
        }
    }
}
