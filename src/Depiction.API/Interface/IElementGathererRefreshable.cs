/*
 * A single flag that tells callers whether a gatherer can be refreshed.
 */
namespace Depiction.API.Interface
{
    public interface IElementGathererRefreshable
    {
        bool IsRefreshable { get; }
    }
}
