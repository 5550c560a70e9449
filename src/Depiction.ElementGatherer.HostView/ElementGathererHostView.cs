/*
 * The host view of an element gatherer: what the host holds of an activated gatherer add-in.
 */
using Depiction.API.Interface;

namespace Depiction.ElementGatherer.HostView
{
    public interface ElementGathererHostView : IElementGatherer, IElementGathererChangeTitle, IElementGathererRefreshable
    {
    }
}
