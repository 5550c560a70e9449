/*
 * Removes a revealer from the canvas and from the story's revealer collection as an undoable step,
 * optionally asking the user first; Undo adds it back to both.
 */
using System.Reflection;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.DomainModel;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interface;
using Depiction.UI.Core;
using Depiction.UI.Core.Interface;

namespace Depiction.VisualModel.Command.RevealerCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class DeleteRevealerCommand : AbstractBaseCommand
    {
        private readonly DeleteRevealerCommandDoUndoBlock commandBlock;

        public DeleteRevealerCommand(IRevealer revealer, bool confirm)
        {
            commandBlock = new DeleteRevealerCommandDoUndoBlock(revealer, confirm);
        }

        protected override CommandResult Execute()
        {
            return new CommandResult(commandBlock.DoBlock());
        }

    }

    /// <summary>
    /// Deletes the selected revealer.
    /// </summary>
    internal class DeleteRevealerCommandDoUndoBlock : DoUndoBlock
    {
        private readonly IRevealer revealer;
        /// <summary>
        /// The initializer is always overwritten by the constructor argument.
        /// </summary>
        private bool confirm = true;

        public DeleteRevealerCommandDoUndoBlock(IRevealer inRevealer, bool inConfirm)
        {
            revealer = inRevealer;
            confirm = inConfirm;
        }

        protected override bool Undo()
        {
            VisualAccess.WorldCanvas.AddAndDisplayARevealer(revealer);
            DomainAccess.VisualData.RevealerCollection.Add(revealer);
            return true;
        }

        protected override bool Do()
        {
            if (confirm)
            {
                if (!UIAccess.DefaultConfirmer.Confirm("Delete revealer",
                                       string.Format("Do you want to delete the revealer '{0}' from this depiction?", revealer.FriendlyName)))
                {
                    // Declining leaves the revealer in place, and the block, and so the command,
                    // reports failure.
                    return false;
                }
            }

            // Detached from its canvas parent before it is dropped from the collection; Undo
            // reverses this by displaying it on the world canvas before adding it back.
            revealer.RemoveDepictionCanvasFromParent();
            DomainAccess.VisualData.RevealerCollection.Remove(revealer);
            return true;
        }
    }
}
