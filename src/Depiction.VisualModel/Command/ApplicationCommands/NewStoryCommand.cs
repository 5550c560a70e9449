/*
 * Starts an empty story in place of the current one, with an optional offer to save first. When a
 * save prompt is wanted, Execute hands off to the save command and carries on in StorySaveDone
 * once that command reports back; otherwise it resets straight away. Either way NewStoryReady
 * receives the outcome, because Execute itself returns null. The reset stops the old router and
 * services before the story is cleared, then builds a new router over the emptied repositories and
 * reattaches every display to the fresh collections.
 */
using System;
using System.Reflection;
using System.Windows;
using Depiction.API;
using Depiction.Core;
using Depiction.Core.Entity;
using Depiction.DomainModel;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interaction;
using Depiction.Resources;
using Depiction.VisualModel.Entity;
using Depiction.VisualModel.NewWPFOverrides;
using Depiction.API.ValueObject;
using Depiction.UI.Core.Interface;

namespace Depiction.VisualModel.Command.ApplicationCommands
{
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = false)]
    
    public class NewStoryCommand : AbstractBaseCommand
    {
        /// <summary>
        /// Completion callback. Without a prompt it gets a success result. After a prompt it gets
        /// the save command's own result, even when a Cancel answer stopped the reset.
        /// </summary>
        public Action<CommandResult> NewStoryReady;
        private bool askForSave;
        /// <summary>
        /// Default prompt text; the two-argument constructor replaces it.
        /// </summary>
        private string dialogMessage = StringConstants.WouldYouLikeToSaveStoryBeforeNew;

        public NewStoryCommand( bool askForSave, string message)
        {
            this.askForSave = askForSave;
            dialogMessage = message;
        }

        public NewStoryCommand(bool askForSave)
        {
            this.askForSave = askForSave;
        }

        protected override CommandResult Execute()
        {
            if (askForSave)
            {
                var saveCommand = new AskForAndDoSaveCommand(dialogMessage);
                // Subscribing before ExecuteCommand means a result reported during that call still
                // reaches StorySaveDone.
                saveCommand.StorySaveCommandDone += StorySaveDone;
                saveCommand.ExecuteCommand();
            }
            else
            {
                SetUpANewStory();
                if (NewStoryReady != null)
                    NewStoryReady(new CommandResult(true));
            }
            // Null here is not a failure; the real outcome arrives through NewStoryReady.
            return null;
        }

        private void StorySaveDone(CommandResult saveResult)
        {
            bool success = saveResult.Succeeded;

            // A Cancel answer to the save dialog overrides Succeeded, so no reset happens even if
            // the save command itself reported success.
            if (saveResult.ReturnableResult is MessageBoxResult)
            {
                var res = (MessageBoxResult) saveResult.ReturnableResult;
                if (res.Equals( MessageBoxResult.Cancel))
                    success = false;
            }

            if (success)
            {
                SetUpANewStory();
            }

            if (NewStoryReady != null)
                NewStoryReady(saveResult);
        }

        private void SetUpANewStory()
        {
            VisualAccess.ClearDataRequests();

            // The router can be null, so it is only cancelled when one exists; it must stop before
            // ClearStory empties the repositories it reads.
            if (DomainAccess.Router != null) 
                DomainAccess.Router.CancelAsync();

            CommonData.LiveEmailReportService.Stop();

            if(VisualAccess.VisualElementHolder.NavigationControlActions != null)
            {
                VisualAccess.VisualElementHolder.NavigationControlActions.ShowControl(false);
            }

            CommonData.Story.ClearStory();
            
            // The router is built after ClearStory so it binds to the emptied repositories; the
            // activity widget is connected afterwards so it follows this new router.
            DomainAccess.Router = new Router(CommonData.Story.ElementRepository, CommonData.Story.InteractionRuleRepository);
            DomainAccess.Router.BeginAsync();
            VisualAccess.ConnectActivityWidgetToRouter();

            ((DepictionCanvas)DomainAccess.VisualData.PrimaryDisplayer).RemoveManuallyAddedElements();
            DomainAccess.VisualData.PrimaryDisplayer.AttachCollectionsToItemsControlsForVisuals();

            // Each revealer gets the same detach and reattach as the primary displayer.
            foreach (DepictionRevealerCanvas revealer in DomainAccess.VisualData.RevealerCollection)
            {
                revealer.RemoveManuallyAddedElements();
                revealer.AttachCollectionsToItemsControlsForVisuals();
            }
            
            VisualAccess.VisualElementHolder.AttachElementsToControls();
            VisualAccess.DepictionWindow.Title = DomainAccess.DepictionWithVersion;

            // A fresh story has no name and is flagged as needing a save; resetting the undo stack
            // keeps undo from reaching elements of the cleared story.
            CommonData.Story.NeedSaving = true;
            CommonData.Story.CurrentStoryName = null;
            CommonData.DoUndoStack.Reset();
            GC.Collect();
        }
    }
}
