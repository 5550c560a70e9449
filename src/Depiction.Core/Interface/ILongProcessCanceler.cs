/*
 * Exposes a read-only flag that long-running work can poll for cancellation.
 */
namespace Depiction.Core.Interface
{
    public interface ILongProcessCanceler
    {
        bool IsCancelled { get; }
    }
}
