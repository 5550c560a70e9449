/*
 * A running data request (active feed, live report reader) as the program's own lists hold it.
 */
using Depiction.API.Interface;

namespace Depiction.UI.Core.Interface
{
    public interface IDataRequestViewInternal : IDataRequestView
    {
    }
}
