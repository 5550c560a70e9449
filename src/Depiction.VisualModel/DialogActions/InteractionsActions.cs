/*
 * Runs the interactions editor dialog. It binds the apply, import and export commands to the
 * control. Each time the control is shown, it builds one list of view models from the library's
 * permanent rules, the depiction's rule repository and the library's user rules, merging entries
 * that match by name, description and author. Applying rebuilds a rule from the selected view
 * model, replaces the rule that matched the unmodified snapshot, and adds the new rule to the user
 * library, the depiction, or both. Import loads the first rule of an XML file as a new, dirty
 * entry, and export writes the selected entry to an XML file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Depiction.API;
using Depiction.API.ExtensionMethods;
using Depiction.API.ValueObject;
using static Depiction.Core.CommonData;
using Depiction.Core.Interface;
using Depiction.DomainModel.Interaction;
using Depiction.UI.Core.ViewInterface;
using Depiction.UI.Core.ViewModels;
using Depiction.UIElements.CustomControls;
using Depiction.VisualModel.Factory;

namespace Depiction.VisualModel.DialogActions
{
	public class InteractionsActions
	{
        /// <summary>
        /// Set by control_Showing through GetLibrary and read by ApplyChanges_Executed
        /// (MergedInteractions, UserInteractions), so it stays null until the control has been
        /// shown once.
        /// </summary>
        protected InteractionsLibrary library;

		public InteractionsActions(IInteractions control)
		{
            control.Showing += control_Showing;
            BindCommands(control);
		}
        /// <summary>
        /// Virtual so a subclass can supply another library; control_Showing calls it on every
        /// show, so the library contents are reloaded each time the dialog appears.
        /// </summary>
        protected virtual InteractionsLibrary GetLibrary()
        {
            return new InteractionsLibrary();
        }
        /// <summary>
        /// This constructor neither subscribes to Showing nor binds commands, so a subclass using
        /// it has to wire the control itself (control_Showing and ApplyChanges_Executed are
        /// reachable for that).
        /// </summary>
        protected InteractionsActions()
        {
        }
        /// <summary>
        /// Each command gets its own CanExecute handler; import and export share the same rule (a
        /// selection with no unapplied edits).
        /// </summary>
        private void BindCommands(IInteractions control)
        {
            control.CommandBindings.Add(new CommandBinding(InteractionsControl.ApplyChangesCommand, ApplyChanges_Executed, ApplyChanges_CanExecute));
            control.CommandBindings.Add(new CommandBinding(InteractionsControl.ImportInteractionCommand, ImportInteraction_Executed, ImportInteraction_CanExecute));
            control.CommandBindings.Add(new CommandBinding(InteractionsControl.ExportInteractionCommand, ExportInteraction_Executed, ExportInteraction_CanExecute));
        }
        /// <summary>
        /// Create a view model for the UI model using the given interaction as source data.
        /// </summary>
        private static InteractionViewModel GetViewModelForInteraction(IInteractionRule interaction, bool isInDepiction, bool isInLibrary, bool isLocked, IList<ElementViewModel> elementModels)
        {
            //This logic allows the library (or user interactions store) to persist, even if some
            //of their elements AREN'T present in this particular Depiction (i.e. the interaction
            //belongs to a different sim).
            var publisherName = interaction.Publisher;
            // The cause is found by matching element type to the rule's publisher. If no element
            // in this depiction has that type, a "(not available)" placeholder is appended to the
            // shared list. Later rules with the same publisher then reuse it, and the control's
            // Elements list shows it too, because control_Showing binds that same list.
            var cause = elementModels.FirstOrDefault(model => model.ElementType == publisherName);
            if (cause == null)
            {
                // ActOn is set to true so that the placeholder is skipped by the affected-element
                // loop below and never offered as a subscriber.
                cause = new ElementViewModel
                            {
                                ElementType = interaction.Publisher,
                                Name = "(not available) " + interaction.Publisher,
                                ActOn = true
                            };
                elementModels.Add(cause);
            }

            var model = new InteractionViewModel
                            {
                                Name = interaction.Name,
                                Description = interaction.Description,
                                Author = interaction.Author,
                                BelongsInDepiction = isInDepiction,
                                BelongsInLibrary = isInLibrary,
                                IsReadOnly = isLocked,
                                Cause = cause
                            };
            // Only elements whose ActOn is false become subscriber choices. Each one is ticked
            // when its type is in the rule's Subscribers. For example, subscribers {"Car"} with
            // elements Car and Road gives two selectors: Car selected, Road not.
            foreach (var elementModel in elementModels)
            {
                if (!elementModel.ActOn.Value)
                {
                    model.AffectedElements.Add(new Selector<ElementViewModel>
                                                   {
                                                       IsSelected = interaction.Subscribers.Contains(elementModel.ElementType),
                                                       Target = elementModel
                                                   });
                }
            }
            foreach (var behavior in interaction.Behaviors)
            {
                // Each behavior key becomes one entry. Its queries keep the parameter type as the
                // enum name text, which CreateInteractionFromModel parses back with Enum.Parse.
                var behaviorUI = new BehaviorOrConditionModel() { Name = behavior.Key };
                foreach (IElementFileParameter param in behavior.Value)
                {
                    var queryUI = new ParameterQueryModel
                                      {
                                          ElementQuery = param.ElementQuery,
                                          Type = param.Type.ToString()
                                      };
                    behaviorUI.Queries.Add(queryUI);
                }
                model.Behaviors.Add(behaviorUI);
            }
            foreach (var condition in interaction.Conditions)
            {
                // Conditions are turned into entries the same way as behaviors, one entry per key,
                // with one query model per parameter.
                var conditionUI = new BehaviorOrConditionModel() { Name = condition.Key };
                foreach (IElementFileParameter param in condition.Value)
                {
                    var queryUI = new ParameterQueryModel
                                      {
                                          ElementQuery = param.ElementQuery,
                                          Type = param.Type.ToString()
                                      };
                    conditionUI.Queries.Add(queryUI);
                }
                model.Conditions.Add(conditionUI);
            }
            return model;
        }
        /// <summary>
        /// Create an IInteractionRule that matches the given UI model.
        /// </summary>
        private static IInteractionRule CreateInteractionFromModel(InteractionViewModel model)
        {
            // Publisher becomes an empty string when the model has no cause, rather than null.
            var interaction = new InteractionRule
                                  {
                                      Name = model.Name,
                                      Author = model.Author, 
                                      Description = model.Description,
                                      Publisher = model.Cause != null ? model.Cause.ElementType : String.Empty
                                  };
            // Only ticked affected elements are written as subscribers; unticked selectors are
            // dropped.
            foreach (var elementModel in model.AffectedElements.Where(r => r.IsSelected.Value))
            {
                interaction.Subscribers.Add(elementModel.Target.ElementType);
            }
            foreach (var behaviorModel in model.Behaviors)
            {
                var parameters = new List<IElementFileParameter>();
                foreach (var queryModel in behaviorModel.Queries)
                {
                    var param = new ElementFileParameter
                                    {
                                        ElementQuery = queryModel.ElementQuery,
                                        Type = (ElementFileParameterType) Enum.Parse(typeof (ElementFileParameterType), queryModel.Type)
                                    };
                    parameters.Add(param);
                }
                // The parameters are stored as an array under the behavior's name; conditions
                // below use the same shape.
                interaction.Behaviors.Add(behaviorModel.Name, parameters.ToArray());
            }
            foreach (var conditionModel in model.Conditions)
            {
                var parameters = new List<IElementFileParameter>();
                foreach (var queryModel in conditionModel.Queries)
                {
                    var param = new ElementFileParameter
                    {
                        ElementQuery = queryModel.ElementQuery,
                        Type = (ElementFileParameterType)Enum.Parse(typeof(ElementFileParameterType), queryModel.Type)
                    };
                    parameters.Add(param);
                }
                interaction.Conditions.Add(conditionModel.Name, parameters.ToArray());
            }
            return interaction;
        }
        /// <summary>
        /// Identity uses only name, description and author. Rules that differ only in publisher,
        /// subscribers, behaviors or conditions count as the same. This is how showing merges
        /// copies from different sources and how applying finds the rule to replace. The static
        /// object.Equals makes two nulls equal.
        /// </summary>
        public static bool ModelEqualsInteraction(InteractionViewModel model, IInteractionRule interaction)
        {
            return Equals(model.Name, interaction.Name) && Equals(model.Description, interaction.Description)
                && Equals(model.Author, interaction.Author);
        }
        /// <summary>
        /// Rebuilds both the element list and the interaction list that the control binds to;
        /// called through the Showing event.
        /// </summary>
        public void control_Showing(object sender, EventArgs e)
        {
            var control = (IInteractions)sender;

            //Get all element prototypes currently in the sim except for those describing Layers
            var elementPrototypes = Story.PrototypeRepository.GetFilteredElementPrototypes
                                            (el => !el.HasProperty("GeometryTypeMapping") && !el.Query(".IsInternal", false));

            //These are the target models to bind to for subscription and subscriber pickers
            var subscriberPickerModels = ElementViewModelFactory.Instance.GetViewModelListWithProperties(elementPrototypes);
            // The order matters. Permanent rules go in first, marked in-library and read-only. A
            // depiction rule or user rule that matches an existing entry only sets a flag on it,
            // so a permanent entry stays locked. For example, "Flood" present in both the
            // depiction and the user library becomes one entry flagged both in depiction and in
            // library.
            library = GetLibrary();
            var models = new ObservableCollection<InteractionViewModel>();

            foreach (var interaction in library.PermanentInteractions)
            {
                models.Add(GetViewModelForInteraction(interaction, false, true, true, subscriberPickerModels));
            }
            foreach (var interaction in Story.InteractionRuleRepository.InteractionRules)
            {
                var interactionCopy = interaction;
                var match = models.FirstOrDefault(m => ModelEqualsInteraction(m, interactionCopy));
                if (match == null)
                {
                    // A depiction rule with no match is added as in-depiction only and editable.
                    models.Add(GetViewModelForInteraction(interaction, true, false, false, subscriberPickerModels));
                }
                else
                {
                    match.BelongsInDepiction = true;
                }
            }
            foreach (var interaction in library.UserInteractions)
            {
                var interactionCopy = interaction;
                var match = models.FirstOrDefault(m => ModelEqualsInteraction(m, interactionCopy));
                if (match == null)
                {
                    // A user library rule with no match is added as in-library only and editable.
                    models.Add(GetViewModelForInteraction(interaction, false, true, false, subscriberPickerModels));
                }
                else
                {
                    match.BelongsInLibrary = true;
                }
            }
            // Elements is given the same list that GetViewModelForInteraction may have extended
            // with placeholder causes.
            control.Elements = subscriberPickerModels;
            control.Interactions = models;
        }
        private static void ApplyChanges_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var ctrl = (IInteractions)sender;

            // Enabled only when there is a selection, some entry is dirty, and fewer than two
            // entries are Equal to the selection. A count of 0 or 1 passes; a selection that
            // equals another listed entry under InteractionViewModel.Equals blocks applying.
            e.CanExecute = (ctrl.Interactions != null)
                           && (ctrl.SelectedInteraction != null)
                           && ctrl.Interactions.Any(r => r.IsDirty)
                           && 2 > ctrl.Interactions.Count(r => r.Equals(ctrl.SelectedInteraction));
        }
        protected void ApplyChanges_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var ctrl = (IInteractions)sender;

            var allPersistableInteractions = Story.InteractionRuleRepository.InteractionRules;
            var allUserInteractions = library.MergedInteractions;
            var selectedInteraction = ctrl.SelectedInteraction;
            if (selectedInteraction != null && selectedInteraction.IsDirty && ctrl.SelectedInteraction != null)
            {
                // IsDirty is cleared before the repositories change, so the Apply command disables
                // again once this run finishes.
                selectedInteraction.IsDirty = false;
                // For an edited existing entry, the rule matching the snapshot taken before
                // editing is removed from the depiction and from the user library first. Without
                // this, a rename would leave the old rule behind next to the new one. New entries
                // (imports) skip the removal.
                if (!selectedInteraction.IsNew && ctrl.UnmodifiedModel != null)
                {
                    var original = allPersistableInteractions.FirstOrDefault(r => ModelEqualsInteraction(ctrl.UnmodifiedModel, r));
                    if (original != null) Story.InteractionRuleRepository.RemoveInteractionRule(original);
                    original = allUserInteractions.FirstOrDefault(r => ModelEqualsInteraction(ctrl.UnmodifiedModel, r));
                    if (original != null) library.UserInteractions.Remove(original);
                }
                selectedInteraction.IsNew = false;
                ctrl.UnmodifiedModel = null;
                // Unticking both "in depiction" and "in library" deletes the entry. The selection
                // index is stepped back before the entry is removed from the list.
                if (!selectedInteraction.BelongsInDepiction && !selectedInteraction.BelongsInLibrary)
                {
                    //remove the interaction from the picker (entirely)
                    ctrl.DecrementSelectedIndex();
                    ctrl.Interactions.Remove(selectedInteraction);
                }
                else
                {
                    //1) update interaction repository (add or remove, based on status)
                    var unsavedInteraction = CreateInteractionFromModel(selectedInteraction);
                    if (selectedInteraction.BelongsInLibrary)
                    {
                        library.UserInteractions.Add(unsavedInteraction);
                    }
                    if (selectedInteraction.BelongsInDepiction)
                    {
                        Story.InteractionRuleRepository.AddInteractionRule(unsavedInteraction);
                    }
                }
                // The user library is saved on every apply, including when the entry was only
                // removed.
                library.SaveUserInteractions();
                // A fresh clone becomes the baseline that the next apply uses to find and replace
                // this rule.
                ctrl.UnmodifiedModel = ctrl.SelectedInteraction.Clone();
            }
        }
        private static void ImportInteraction_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var ctrl = (IInteractions) sender;

            // Requires a selection with no unapplied edits, so pending changes must be applied (or
            // undone) before a file operation.
            e.CanExecute = ctrl.SelectedInteraction != null 
                && !ctrl.SelectedInteraction.IsDirty;
        }
        protected static void ImportInteraction_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var ctrl = (IInteractions)sender;

            var fileFilters = new[]
                                  {
                                      new FileFilter {Description = "Interaction files (*.xml)", Wildcard = "*.xml", Selected = true},
                                      new FileFilter {Description = "All files (*.*)", Wildcard = "*.*"}
                                  };
            var filename = DepictionAccess.FileBrowser.ChooseFile(null, fileFilters);

            // A null or empty name means the file chooser was cancelled.
            if (String.IsNullOrEmpty(filename)) return;
            IList<IInteractionRule> interactions;
            // Any load failure is reported as a notification, and the import stops without
            // touching the list.
            try
            {
                interactions = InteractionRule.LoadRulesFromXmlFile(filename);
            }
            catch (Exception ex)
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("Could not import from file \"{0}\":\n\"{1}\"", filename, ex.Message));
                return;
            }
            if (interactions.Count < 1)
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("The file \"{0}\" contained no valid interactions.", filename));
                return;
            }
            // Several rules in one file only produce a warning; processing continues with the
            // first rule.
            if (interactions.Count > 1)
            {
                DepictionAccess.NotificationService.SendNotification(string.Format("The file \"{0}\" contains more than one interaction.  Only the first interaction was imported.", filename));
            }
            var interaction = interactions.FirstOrDefault();
            // The imported rule is flagged for both depiction and library and marked new and
            // dirty. Apply is then enabled, skips the original-removal step, and persists it to
            // both places. Its publisher may add a placeholder to ctrl.Elements.
            var viewModel = GetViewModelForInteraction(interaction, true, true, false, ctrl.Elements);
            viewModel.IsNew = true;
            viewModel.IsDirty = true;
            // Clashes are checked with the view model's equality. On a clash, a unique copy name
            // is generated from all listed names with up to 10000 tries, and an empty result
            // throws.
            if (ctrl.Interactions.Contains(viewModel))
            {
                var newTrialName = CopyName.CopyToNewUniqueName(viewModel.Name, ctrl.Interactions.Select(ruleModel => ruleModel.Name), 10000);
                if (string.IsNullOrEmpty(newTrialName))
                    throw new ArgumentOutOfRangeException(String.Format("Unable to generate a new unique name based on \"{0}\" in {1} attempts", viewModel.Name, 10000));
                viewModel.Name = newTrialName;
            }
            ctrl.Interactions.Add(viewModel);
            ctrl.SelectedInteraction = viewModel;
            // The clone taken right after import is the baseline that a later apply compares
            // against.
            ctrl.UnmodifiedModel = viewModel.Clone();
        }
        private static void ExportInteraction_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var ctrl = (IInteractions) sender;

            e.CanExecute = ctrl.SelectedInteraction != null 
                && !ctrl.SelectedInteraction.IsDirty;
        }
        private static void ExportInteraction_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var ctrl = (IInteractions)sender;

            var fileFilters = new[]
                                  {
                                      new FileFilter {Description = "Interaction files (*.xml)", Wildcard = "*.xml", Selected = true},
                                      new FileFilter {Description = "All files (*.*)", Wildcard = "*.*"}
                                  };
            // Properties are cleared before and after the save dialog, so the xml default
            // extension and AddExtension apply only to this dialog and are not carried into later
            // file browser calls.
            DepictionAccess.FileBrowser.Properties.Clear();
            DepictionAccess.FileBrowser.Properties.Add("DefaultExt", "xml");
            DepictionAccess.FileBrowser.Properties.Add("AddExtension", true);
            var target = DepictionAccess.FileBrowser.GetSaveFileName(null, fileFilters);
            DepictionAccess.FileBrowser.Properties.Clear();
            if (String.IsNullOrEmpty(target)) return;
            var viewModel = ctrl.SelectedInteraction;
            // The export uses the selection's current state, which CanExecute guarantees has no
            // unapplied edits.
            var interaction = CreateInteractionFromModel(viewModel);
            var interactions = new List<IInteractionRule> { interaction };
            try
            {
                InteractionRule.SaveRulesToXmlFile(interactions, target);
            }
            catch (Exception ex)
            {
                // Save errors are reported as a notification and not rethrown.
                DepictionAccess.NotificationService.SendNotification(string.Format("Could not export to file \"{0}\":\n\"{1}\"", target, ex.Message));
            }
        }
	}
}
