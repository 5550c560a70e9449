/*
 * Saves and loads one part (subtree) of a story file's tree. StoryPersistence runs one loader per
 * part, each in its own folder of the unpacked tree.
 */
using Depiction.DomainModel.ValueObject;

namespace Depiction.DomainModel.Interface
{
    public interface ISubtreeLoader
    {
        void LoadSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo);
        void SaveSubtree(PersistenceMemento memento, SubtreeInfo subtreeInfo);
    }
}
