/*
 * Persists the story's interaction rule repository under the "InteractionRules" name. On load it
 * reads the repository back and replaces the story's current one.
 */
using System.IO;
using System.Reflection;
using Depiction.Core.Service;
using Depiction.DomainModel.Interaction;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.ValueObject;

namespace Depiction.VisualModel.Loaders
{
    [Obfuscation(StripAfterObfuscation = true, ApplyToMembers = true, Exclude = true)]
    public class InteractionRulesSubtreeLoader : BaseSubtreeLoader
    {
        public override void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
        {
            // A story with no rule repository writes nothing for this subtree.
            if (memento.Story.InteractionRuleRepository == null) return;
            SerializationService.SerializeToFolder<InteractionRuleRepository>("InteractionRules",
                memento.Story.InteractionRuleRepository as InteractionRuleRepository, subtreeInfo.XMLFileName, subtreeInfo.DataPath);
        }

        protected override void Load(PersistenceMemento memento, Stream stream, SubtreeInfo subtreeInfo)
        {
            // Load assigns unconditionally, so the deserialized repository replaces any rules the
            // story already holds.
            memento.Story.InteractionRuleRepository = SerializationService.DeserializeFromFolder<InteractionRuleRepository>("InteractionRules", 
                stream, subtreeInfo.DataPath);
        }
    }
}
