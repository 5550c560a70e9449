using System.Reflection;
using Depiction.API.Interface;
using Depiction.DomainModel.Interface;
using Depiction.DomainModel.ValueObject;

namespace Depiction.VisualModel.Loaders
{
    /// <summary>
    /// Saves only the user-defined element types. Loading user-defined element types
    /// has the side effect of registering them with the content service subsystem.
    /// </summary>
    [Obfuscation(StripAfterObfuscation = true, ApplyToMembers = true, Exclude = true)]
    public class ElementTypesSubtreeLoader : ISubtreeLoader
    {
        public void LoadSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
        {
            ((IElementFactory)memento.Story.PrototypeRepository).LoadPrototypesFromDirectory(subtreeInfo.DataPath);
        }

        public void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo)
        {
            memento.Story.PrototypeRepository.SavePrototypesToDirectory(subtreeInfo.DataPath);
        }
    }
}
