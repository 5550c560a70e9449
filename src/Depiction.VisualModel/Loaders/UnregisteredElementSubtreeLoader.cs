/*
 * Persists the story's unregistered element repository and restores it on load. It uses the same
 * "ElementRepository" serialization name as the registered element loader.
 */
using System.IO;
using Depiction.Core.Service;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.Repository;
using Depiction.DomainModel.ValueObject;

namespace Depiction.VisualModel.Loaders
{
    public class UnregisteredElementSubtreeLoader : BaseSubtreeLoader
    {
        public override void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
        {
            // The cast requires the concrete UnregisteredElementRepository type; any other
            // implementation throws InvalidCastException.
            SerializationService.SerializeToFolder<UnregisteredElementRepository>("ElementRepository", (UnregisteredElementRepository)memento.Story.UnregisteredElementRepository,
                subtreeInfo.XMLFileName, subtreeInfo.DataPath);
        }

        protected override void Load(PersistenceMemento memento, Stream stream, SubtreeInfo subtreeInfo)
        {
            memento.Story.UnregisteredElementRepository = SerializationService.DeserializeFromFolder<UnregisteredElementRepository>("ElementRepository",
                stream, subtreeInfo.DataPath);
        }
    }
}
