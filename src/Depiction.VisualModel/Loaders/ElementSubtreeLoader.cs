/*
 * Saves and restores the story's element repository as one subtree. SaveSubtree serializes it
 * under the "ElementRepository" name into the subtree's XML file and data folder. Load replaces
 * the story's repository with the one read back.
 */
using System.IO;
using Depiction.Core.Service;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.Repository;
using Depiction.DomainModel.ValueObject;

namespace Depiction.VisualModel.Loaders
{
    /// <summary>
    /// Saves and loads all element innovations outside of their parent provider.
    /// </summary>
    public class ElementSubtreeLoader : BaseSubtreeLoader
    {
        public override void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
        {
            // The cast requires the story's repository to be the concrete ElementRepository type.
            SerializationService.SerializeToFolder<ElementRepository>("ElementRepository", (ElementRepository)memento.Story.ElementRepository, subtreeInfo.XMLFileName, subtreeInfo.DataPath);
        }

        protected override void Load(PersistenceMemento memento, Stream stream, SubtreeInfo subtreeInfo)
        {
            memento.Story.ElementRepository = SerializationService.DeserializeFromFolder<ElementRepository>("ElementRepository",
                stream, subtreeInfo.DataPath);
        }
    }
}
