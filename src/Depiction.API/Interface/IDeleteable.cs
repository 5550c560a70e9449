/*
 * Deletion, with an event that hands listeners the object that was deleted.
 */
namespace Depiction.API.Interface
{
    public delegate void DeletedEvent(IDeleteable deletedObject);

    public interface IDeleteable
    {
        void Delete();
        event DeletedEvent OnDeleted;
    }
}
