/*
 * Swaps one interaction rule for another in the rule set stored under the target folder. It loads
 * the repository from the InteractionRules folder of toDirectory and removes the
 * elevation-triggered line-of-sight rule for towers. It then adds the line-of-sight arc rule taken
 * from a new InteractionsLibrary and saves the repository back to that same folder. The directory
 * argument is not read.
 */
using System.IO;
using System.Linq;
using Depiction.Core.Service;
using Depiction.DomainModel.Interaction;

namespace Cyrono.ImportFilters
{
    public class AddLOSInteractionRuleImportAction : IImportAction
    {
        public void DoImportAction(string directory, string toDirectory)
        {
            string targetPath = Path.Combine(toDirectory, "InteractionRules");

            var repository =
                SerializationService.DeserializeFromFolder<InteractionRuleRepository>("InteractionRules",
                                                                                      "InteractionRules.xml",
                                                                                      targetPath);

            var library = new InteractionsLibrary();

            // Removal runs before the addition. Each lookup needs name, author and description to
            // match exactly, so a rule that differs in any one string stays in place.
            RemoveTowerInteractionFromCyrono(repository);
            AddLOSInteractionToCyrono(library, repository);
            
            SerializationService.SerializeToFolder("InteractionRules", repository, "InteractionRules.xml",
                                             targetPath);
        }


        private void RemoveTowerInteractionFromCyrono(InteractionRuleRepository repository)
        {
            var towerRule = repository.InteractionRules.FirstOrDefault(o => o.Name == "Calculate line of sight when elevation data changes" && o.Author == "Cyrono, Inc." && o.Description == "Any line-of-sight element, e.g. Tower, will automatically recalculate its coverage whenever a change is made to the underlying elevation data.");

            if (towerRule != null)
                repository.RemoveInteractionRule(towerRule);
        } // RemoveTowerInteractionFromCyrono

        private void AddLOSInteractionToCyrono(InteractionsLibrary library, InteractionRuleRepository ruleRepository)
        {
            // If the library has no rule matching all three strings, the repository is saved with
            // only the removal applied.
            var losArcRule = library.PermanentInteractions.FirstOrDefault(o => o.Name == "Calculate line of sight arc when elevation data changes" && o.Author == "Cyrono, Inc." && o.Description == "Any line-of-sight-arc element will automatically recalculate its coverage whenever a change is made to the underlying elevation data.");

            if (losArcRule != null)
                ruleRepository.AddInteractionRule(losArcRule);
        } // AddLOSInteractionToCyrono
    } // class AddLOSInteractionRuleImportAction
} // namespace Cyrono.ImportFilters
