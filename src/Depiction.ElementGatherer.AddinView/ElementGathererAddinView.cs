/*
 * The add-in views of an element gatherer, one per version of the gatherer API: the first
 * (V101h) gathers and reports progress; V101j adds a title that can change; V101n adds the
 * refreshable flag. Each gatherer add-in implements one of them.
 */
using System.AddIn.Pipeline;
using Depiction.API.Interface;

namespace Depiction.ElementGatherer.AddinView
{
    [AddInBase]
    public interface ElementGathererAddinView : IElementGatherer
    {
    }
}

namespace Depiction.ElementGatherer.AddinView.V101j
{
    [AddInBase]
    public interface ElementGathererAddinView : IElementGatherer, IElementGathererChangeTitle
    {
    }
}

namespace Depiction.ElementGatherer.AddinView.V101n
{
    [AddInBase]
    public interface ElementGathererAddinView : IElementGatherer, IElementGathererChangeTitle, IElementGathererRefreshable
    {
    }
}
