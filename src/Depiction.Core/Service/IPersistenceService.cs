/*
 * Declares saving and loading of a new()-constructible type to a file, plus a filename predicate
 * delegate.
 */
namespace Depiction.Core.Service
{
    public delegate bool FileOperation(string filename);

    public interface IPersistenceService<P> where P : new()
    {
        void Save(P persistableEntity, string fileName);
        P Retrieve(string fileName);
    }
}
