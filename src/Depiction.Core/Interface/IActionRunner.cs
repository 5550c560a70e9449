/*
 * Runs named actions, each with string arguments, against an element, with a flag for running
 * interactions after changes.
 */
using System.Collections.Generic;
using Depiction.API.Interface;

namespace Depiction.Core.Interface
{
    public interface IActionRunner
    {
        void RunActions(IElement element, IEnumerable<KeyValuePair<string, string[]>> actions, bool runInteractionsIfHasChanged);
    }
}
