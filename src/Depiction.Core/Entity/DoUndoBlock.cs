/*
 * One undoable step of a command. DoBlock runs the step and, when it succeeds, puts it on
 * CommonData.DoUndoStack so that Undo and Redo can take it back and run it again.
 */
namespace Depiction.Core.Entity
{
    public abstract class DoUndoBlock
    {
        protected abstract bool Do();
        protected abstract bool Undo();

        public bool DoBlock()
        {
            if (!Do())
                return false;
            CommonData.DoUndoStack.Push(this);
            return true;
        }

        internal bool UndoBlock()
        {
            return Undo();
        }

        internal bool RedoBlock()
        {
            return Do();
        }
    }
}
