/*
 * A data request that can announce new title text through ChangeTitle.
 */
using System;

namespace Depiction.API.Interface
{
    public interface IElementGathererChangeTitle : IDataRequestView
    {
        event Action<string> ChangeTitle;
    }
}
