/*
 * Asks the user whether to save the current story, runs a save on Yes, and reports the outcome
 * through the StorySaveCommandDone callback rather than through Execute's return value, which is
 * always null. When the story has no region extent or has nothing to save, the callback fires at
 * once with a plain success. No or Cancel are passed back inside a successful CommandResult, so
 * the caller can tell which button was pressed. A Yes answer waits for the save command's own done
 * event and forwards that result unchanged.
 */
using System;
using System.Reflection;
using Depiction.API.ValueObject;
using Depiction.Core;
using Depiction.DomainModel.Entity;
using Depiction.UI.Core;
using Depiction.UIElements;
using System.Windows;
using Depiction.Resources;

namespace Depiction.VisualModel.Command.ApplicationCommands
{
    [Obfuscation(StripAfterObfuscation=true,Exclude=true,ApplyToMembers=false)]
    public class AskForAndDoSaveCommand : AbstractBaseCommand
    {
        private readonly string text;
        private readonly MessageBoxButton boxButtons;

        /// <summary>
        /// Holds the result handed to StorySaveCommandDone; each exit path below either sends it as
        /// is or replaces it first.
        /// </summary>
        private CommandResult allGoodPleaseMoveOn = new CommandResult(true);

        /// <summary>
        /// Callers must subscribe before ExecuteCommand, because every path reports only through
        /// this callback.
        /// </summary>
        public Action<CommandResult> StorySaveCommandDone;

        public AskForAndDoSaveCommand(string dialogText, MessageBoxButton dialogButtons)
        {
            text = dialogText;
            boxButtons = dialogButtons;
        }

        public AskForAndDoSaveCommand(string dialogText)
        {
            text = dialogText;
            boxButtons = MessageBoxButton.YesNoCancel;
        }

        protected override CommandResult Execute()
        {
            if (CommonData.Story.RegionExtent == null)
            {
                if (StorySaveCommandDone != null)
                    StorySaveCommandDone(allGoodPleaseMoveOn);
                return null;
            }
            if (!CommonData.Story.NeedSaving)
            {
                if (StorySaveCommandDone != null)
                    StorySaveCommandDone(allGoodPleaseMoveOn);
                return null; //no need to save
            }

            // With the default YesNoCancel buttons the answer can be Yes, No or Cancel; any answer
            // other than Yes falls to the else branch.
            MessageBoxResult saveResult = DepictionMessageBox.Show(VisualAccess.DepictionWindow, text, StringConstants.WouldYouLikeToSaveTitle, boxButtons);

            if (saveResult == MessageBoxResult.Yes)
            {
                var command = new SaveStoryCommand(false);
                command.StorySaveDoneEvent += command_StorySaveDoneEvent;
                command.ExecuteCommand();
            }
            else
            {
                // Succeeded stays true even for Cancel; LoadStoryDialogCommand reads
                // ReturnableResult to stop on MessageBoxResult.Cancel.
                allGoodPleaseMoveOn = new CommandResult(true, saveResult);
                if (StorySaveCommandDone != null)
                    StorySaveCommandDone(allGoodPleaseMoveOn);
            }
            return null;
        }

        /// <summary>
        /// Forwards the save command's own result, so a failed save reaches the caller as a
        /// failure.
        /// </summary>
        void command_StorySaveDoneEvent(CommandResult saveResult)
        {
            allGoodPleaseMoveOn = saveResult;
            if (StorySaveCommandDone != null)
                StorySaveCommandDone(allGoodPleaseMoveOn);
        }
    }
}
