using System.IO;
using Depiction.Core.Interface;
using Depiction.Core.Service;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.ValueObject;

namespace Depiction.VisualModel.Loaders
{
    /// <summary>
    /// This base class is a hack to work around assembly separation of domain model and core.
    /// Can't reference core from domain model.
    /// </summary>
    public abstract class ElementSubtreeLoaderBase : BaseSubtreeLoader
    {
        protected abstract IElementRepository GetElementRepository(IStory story);
        protected abstract void SetElementRepository(IStory story, IElementRepository repository);

        public override void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
        {
            SerializationService.SerializeToFolder<IElementRepository>("ElementRepository", GetElementRepository(memento.Story), subtreeInfo.XMLFileName, subtreeInfo.DataPath);
        }

        protected override void Load(PersistenceMemento memento, Stream stream, SubtreeInfo subtreeInfo)
        {
            IElementRepository elementRepository = SerializationService.DeserializeFromFolder<IElementRepository>("ElementRepository", stream, subtreeInfo.DataPath);
            SetElementRepository(memento.Story, elementRepository);
        }
    }
}
