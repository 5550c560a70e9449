/*
 * Saves the story object itself under the "Story" name. On load it replaces the memento's whole
 * story with the deserialized one.
 */
using System.IO;
using System.Reflection;
using Depiction.Core.Service;
using Depiction.DomainModel.Entity;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.ValueObject;

namespace Depiction.VisualModel.Loaders
{
    /// <summary>
    /// Saves and loads a story's snapshot, etc
    /// </summary>
    [Obfuscation(StripAfterObfuscation = true, ApplyToMembers = true, Exclude = true)]
    public class StorySubtreeLoader : BaseSubtreeLoader
    {
        public override void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
        {
            SerializationService.SerializeToFolder<Story>("Story", (Story)memento.Story, subtreeInfo.XMLFileName, subtreeInfo.DataPath);
        }

        protected override void Load(PersistenceMemento memento, Stream stream, SubtreeInfo subtreeInfo)
        {
            // Assigning a new Story discards anything other loaders had already set on the
            // previous story object. This load therefore has to come before theirs.
            memento.Story = SerializationService.DeserializeFromFolder<Story>("Story", stream, subtreeInfo.DataPath);
        }
    }
}
