/*
 * A request that can be executed again and again, exposing its Response, its last error message
 * and a cancel call; RepeaterService drives it.
 */
using Depiction.Core.Entity;

namespace Depiction.Core.Interface
{
    public interface IRepeatableRequest
    {
        string Requestor { get; }
        Response Response { get; }
        void Execute();
        string LastErrorMessage { get; }
        void Cancel();
    }
}
