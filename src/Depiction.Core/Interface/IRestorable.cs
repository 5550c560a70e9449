/*
 * Declares a single Restore method for objects that can be restored.
 */
namespace Depiction.Core.Interface
{
    public interface IRestorable
    {
        void Restore();
    }
}
