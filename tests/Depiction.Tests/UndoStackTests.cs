/*
 * Drives DoUndoStack and DoUndoBlock with a block that logs each Do and Undo and returns a
 * settable result. The tests check the order of undo and redo, what a failure does to both stacks,
 * and which blocks DoBlock records on the program's shared stack.
 */
using System.Collections.Generic;
using Depiction.Core.Entity;
using Xunit;

namespace Depiction.Tests
{
    [Collection("CommonData")]
    public class UndoStackTests
    {
        private class CountingBlock : DoUndoBlock
        {
            public readonly List<string> Log;
            private readonly string name;
            /// <summary>
            /// Both Do and Undo return this, so one flag makes a block fail either way.
            /// </summary>
            public bool Succeeds = true;

            public CountingBlock(string name, List<string> log)
            {
                this.name = name;
                Log = log;
            }

            protected override bool Do() { Log.Add("do " + name); return Succeeds; }
            protected override bool Undo() { Log.Add("undo " + name); return Succeeds; }
        }

        [Fact]
        public void UndoAndRedoWalkTheStepsInOrderAndANewStepDropsTheRedoneOnes()
        {
            var log = new List<string>();
            var stack = new DoUndoStack();
            stack.Push(new CountingBlock("a", log));
            stack.Push(new CountingBlock("b", log));

            Assert.True(stack.Undo());
            Assert.True(stack.Undo());
            // Undo returns false once nothing is left, and Redo then re-does the last step undone,
            // which is a.
            Assert.False(stack.Undo());
            Assert.True(stack.Redo());
            Assert.Equal(new[] { "undo b", "undo a", "do a" }, log);
            Assert.True(stack.CanRedo);

            // Pushing a new step discards whatever could still be redone.
            stack.Push(new CountingBlock("c", log));
            Assert.False(stack.CanRedo);
            stack.Reset();
            Assert.False(stack.CanUndo);
        }

        [Fact]
        public void AStepThatFailsToUndoLeavesNothingToRedo()
        {
            var log = new List<string>();
            var stack = new DoUndoStack();
            stack.Push(new CountingBlock("a", log) { Succeeds = false });

            // A failed Undo drops the block, so afterwards it can be neither undone nor redone.
            Assert.False(stack.Undo());
            Assert.False(stack.CanRedo);
            Assert.False(stack.CanUndo);
        }

        [Fact]
        public void DoBlockPutsOnlySuccessfulStepsOnTheProgramsStack()
        {
            var log = new List<string>();
            // The program shares this stack, so it is emptied first.
            Depiction.Core.CommonData.DoUndoStack.Reset();

            Assert.False(new CountingBlock("fails", log) { Succeeds = false }.DoBlock());
            Assert.False(Depiction.Core.CommonData.DoUndoStack.CanUndo);
            Assert.True(new CountingBlock("works", log).DoBlock());
            Assert.True(Depiction.Core.CommonData.DoUndoStack.Undo());
            Assert.Equal(new[] { "do fails", "do works", "undo works" }, log);
        }
    }
}
