/*
 * Moves or zooms the world canvas as an undoable step. The command builds a block that holds both
 * the target and the prior translation and scale, and executing the command runs that block. Do
 * applies the target values and flags the story as needing a save; Undo puts the prior values
 * back.
 */
using System.Reflection;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core.Interface;

namespace Depiction.VisualModel.Command
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    class AdjustViewportCommand : AbstractBaseCommand
    {
        /// <summary>
        /// Built once in the constructor, so every execution of this command applies the same
        /// stored values.
        /// </summary>
        readonly AdjustViewportCommandUndoRedoBlock commandBlock;

        public AdjustViewportCommand(double NewTransX, double NewTransY, double NewScaleX, double NewScaleY,
                                     double OldTransX, double OldTransY, double OldScaleX, double OldScaleY,IWorldCanvas WorldCanvas)
        {
            // Arguments keep the new-then-old, translation-then-scale order the block expects;
            // swapping a pair would move the view to the wrong place without any error.
            commandBlock = new AdjustViewportCommandUndoRedoBlock(NewTransX, NewTransY, NewScaleX, NewScaleY, OldTransX, OldTransY, OldScaleX, OldScaleY, WorldCanvas);
        }

        protected override CommandResult Execute()
        {
            // The boolean returned by DoBlock becomes the command's success flag.
            return new CommandResult(commandBlock.DoBlock());
        }
    }

    /// <summary>
    /// Adjusts the viewport using double values.
    /// </summary>
    internal class AdjustViewportCommandUndoRedoBlock : DoUndoBlock
    {
        readonly IWorldCanvas worldCanvas;
        readonly double newScaleX;
        readonly double newScaleY;
        readonly double newTransX;
        readonly double newTransY;
        readonly double oldScaleX;
        readonly double oldScaleY;
        readonly double oldTransX;
        readonly double oldTransY;

        public AdjustViewportCommandUndoRedoBlock(double NewTransX, double NewTransY, double NewScaleX, double NewScaleY,
                                                  double OldTransX, double OldTransY, double OldScaleX, double OldScaleY, IWorldCanvas WorldCanvas)
        {
            newTransX = NewTransX;
            newTransY = NewTransY;
            newScaleX = NewScaleX;
            newScaleY = NewScaleY;

            oldTransX = OldTransX;
            oldTransY = OldTransY;
            oldScaleX = OldScaleX;
            oldScaleY = OldScaleY;
            worldCanvas = WorldCanvas;
        }

        protected override bool Undo()
        {
            // Undo restores the view only and leaves the story's NeedSaving flag as Do set it.
            worldCanvas.SetTranslationAndScaleValues(oldTransX, oldTransY, oldScaleX, oldScaleY);
            return true;
        }

        protected override bool Do()
        {
            worldCanvas.SetTranslationAndScaleValues(newTransX, newTransY, newScaleX, newScaleY);
            CommonData.Story.NeedSaving = true;
            return true;
        }
    }
}
