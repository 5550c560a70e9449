/*
 * Adds an element at a latitude and longitude through a do/undo block. Execute wraps the block's
 * DoBlock result in a CommandResult, and when the block raises DoComplete, that result is passed
 * on to AddComplete.
 */
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.DomainModel.Entity;

namespace Depiction.VisualModel.Command.ElementCommand
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, StripAfterObfuscation = true)]
    public class AddElementAtLatLongLocationCommand : AbstractBaseCommand
    {
        private readonly AddElementAtLatLongLocationCommandDoUndoBlock commandBlock;

        /// <summary>
        /// A public delegate field for the caller to set; while it is null, completion is passed to
        /// no one.
        /// </summary>
        public System.Action<CommandResult> AddComplete;

        public AddElementAtLatLongLocationCommand(IElement elementDesired, SourceType sourceType, LatitudeLongitude latLon)
        {
            commandBlock = new AddElementAtLatLongLocationCommandDoUndoBlock(elementDesired, sourceType, latLon);
            // The block is made once with the element, source type and place, so every run of this
            // command reuses it.
            commandBlock.DoComplete += DoBlockDone;
        }

        private void DoBlockDone(CommandResult result)
        {
            if (AddComplete!=null)
                AddComplete(result);
        }

        protected override CommandResult Execute()
        {
            return new CommandResult(commandBlock.DoBlock());
        }
    }
}
