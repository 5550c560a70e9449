/*
 * Deletes a set of elements as an undoable step after a yes/no confirmation. Do records each
 * element's tags and then deletes the element while repository notifications are switched off.
 * Undo adds the elements back to the repository and reapplies the recorded tags.
 */
using System.Reflection;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.ValueObject;
using Depiction.API.Interface;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.Core.Interface;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core;
using System.Collections.Generic;
using System.Windows;

namespace Depiction.VisualModel.Command.ElementCommand
{ 
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    class DeleteElementsCommand : AbstractBaseCommand
    {
        DeleteElementCommandDoUndoBlock commandBlock;
        /// <summary>
        /// Taken from the collection when the command is built and used only for the confirmation
        /// text: 1 gives "delete 1 element" and 3 gives "delete 3 elements".
        /// </summary>
        int elementCount = 0;

        public DeleteElementsCommand(System.Collections.Generic.ICollection<IElement> ElementsToDelete) 
        {
            elementCount = ElementsToDelete.Count;
            commandBlock = new DeleteElementCommandDoUndoBlock(ElementsToDelete);
        }
        protected override CommandResult Execute()
        {
            string elementsLabel = "element";
            if (elementCount > 1)
                elementsLabel += "s";
            MessageBoxResult messageResult = DepictionMessageBox.Show(string.Format("Do you want to delete {0} {1}?",
                                               elementCount, elementsLabel), "Confirm element deletion", MessageBoxButton.YesNo);
            // Only an explicit No stops the deletion; the block then never runs and the result is
            // a failure.
            if (messageResult.Equals(MessageBoxResult.No)) // if the user selects "No", do not delete the element.
            {
                return new CommandResult(false);
            }

            return new CommandResult(commandBlock.DoBlock());
        }
    }

    /// <summary>
    /// Deletes the selected element.
    /// </summary>
    class DeleteElementCommandDoUndoBlock : DoUndoBlock
    {
        /// <summary>
        /// Holds the caller's collection itself, so Do and Undo walk whatever it contains at that
        /// moment; each item must be an IElementInternal, or the casting foreach throws.
        /// </summary>
        readonly IEnumerable<IElement> elementsToDelete;
        readonly Dictionary<IElement, IList<string>> elementTags = new Dictionary<IElement, IList<string>>();

        public DeleteElementCommandDoUndoBlock(IEnumerable<IElement> ElementsToDelete)
        {
            elementsToDelete = ElementsToDelete;
        }

        protected override bool Undo()
        {
            //Step 1 - Recover Deleted Elements (And register them with the repository).
            foreach (IElementInternal deletedElement in elementsToDelete)
            {
                // Elements are registered again before their tags are reapplied, so tagging
                // happens on elements that are already back in the story.
                CommonData.Story.ElementRepository.Add(deletedElement, null, SourceType.User);
            }

            // Step 1.5 - Restore Tag Information
            foreach (KeyValuePair<IElement, IList<string>> kvp in elementTags)
            {
                var element = kvp.Key;
                foreach (var elementTag in kvp.Value)
                    CommonData.Story.Tags.TagElement(element, elementTag);

            }

            return true;
        }

        protected override bool Do()
        {
            // Cleared so that a redo records tags afresh; an element listed twice in the
            // collection makes Add throw ArgumentException.
            elementTags.Clear();

            try
            {
                // Notifications are suspended for the whole batch and turned back on in finally,
                // even if a delete throws.
                CommonData.Story.ElementRepository.DisableNotifications();

                foreach (IElementInternal element in elementsToDelete)
                {
                    //step 0 - record tags for the given element (for undo to be able to restore the tags)
                    elementTags.Add(element, CommonData.Story.Tags.GetTagsByElement(element));

                    //Step 1 - Delete the item.
                    element.Delete();
                }
            }
            finally
            {
                CommonData.Story.ElementRepository.EnableNotifications();
            } 

            return true;
        }
    }
}
