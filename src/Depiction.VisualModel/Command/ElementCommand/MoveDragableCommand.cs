/*
 * Moves a draggable item to a given pixel location as an undoable step; Do remembers where the
 * item was before moving it, and Undo puts it back there.
 */
using System.Windows;
using System.Reflection;
using Depiction.API;
using Depiction.API.ValueObject;
using Depiction.Core.Entity;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core.Interface;

namespace Depiction.VisualModel.Command.ElementCommand
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    public class MoveDragableCommand : AbstractBaseCommand
    {
        readonly MoveElementCommandDoUndoBlock commandDoUndo;

        public MoveDragableCommand(IDraggable ElementToMove, Point PixelLocation)
        {
            commandDoUndo = new MoveElementCommandDoUndoBlock(ElementToMove, PixelLocation);
        }

        protected override CommandResult Execute()
        {
            return new CommandResult(commandDoUndo.DoBlock());
        }
    }

    /// <summary>
    /// Moves the the selected element.
    /// </summary>
    class MoveElementCommandDoUndoBlock : DoUndoBlock
    {
        readonly IDraggable elementToMove;
        readonly Point pixelLocation;
        /// <summary>
        /// Set by each Do, so Undo returns the item to where it was just before the latest Do;
        /// before any Do it is the default point (0,0).
        /// </summary>
        Point lastPosition;

        public MoveElementCommandDoUndoBlock(IDraggable ElementToMove, Point PixelLocation)
        {
            elementToMove = ElementToMove;
            pixelLocation = PixelLocation;
        }

        protected override bool Do()
        {
            // Captured before the assignment below, which overwrites the only record of the old
            // spot.
            lastPosition = elementToMove.PixelLocation;
            elementToMove.PixelLocation = pixelLocation;
            return true;
        }

        protected override bool Undo()
        {
            elementToMove.PixelLocation = lastPosition;
            return true;
        }
    }
}
