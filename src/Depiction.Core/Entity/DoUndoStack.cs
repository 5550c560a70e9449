/*
 * The steps the user has done, for Undo and Redo. A new step clears the steps that were undone.
 */
using System;
using System.Collections.Generic;

namespace Depiction.Core.Entity
{
    public class DoUndoStack
    {
        private readonly Stack<DoUndoBlock> done = new Stack<DoUndoBlock>();
        private readonly Stack<DoUndoBlock> undone = new Stack<DoUndoBlock>();

        public bool CanUndo { get { return done.Count > 0; } }
        public bool CanRedo { get { return undone.Count > 0; } }

        public void Push(DoUndoBlock block)
        {
            done.Push(block);
            undone.Clear();
        }

        public bool Undo()
        {
            return Move(done, undone, block => block.UndoBlock());
        }

        public bool Redo()
        {
            return Move(undone, done, block => block.RedoBlock());
        }

        /// <summary>
        /// Runs the top step of one stack and, when it succeeds, puts it on the other.
        /// </summary>
        private static bool Move(Stack<DoUndoBlock> from, Stack<DoUndoBlock> to, Func<DoUndoBlock, bool> run)
        {
            if (from.Count == 0) return false;
            var block = from.Pop();
            if (!run(block)) return false;
            to.Push(block);
            return true;
        }

        public void Reset()
        {
            done.Clear();
            undone.Clear();
        }
    }
}
