/*
 * Activates the element-gatherer add-in installed under a name. A gatherer keeps its cancelled
 * state, so a request that will gather gets a new instance; one that only reads the add-in's
 * description and flags may share the instance kept from before.
 */
using System;
using System.Collections.Generic;
using Depiction.DomainModel.Repository;

namespace Depiction.DomainModel.Pusher
{
    public static class ElementGathererRetriever
    {
        private static readonly Dictionary<string, ElementGathererProxy> kept = new Dictionary<string, ElementGathererProxy>();

        /// <summary>
        /// The gatherer installed under addinName (null when there is none), new when newInstance is set.
        /// </summary>
        public static IElementGathererInternal RetrieveAddin(string addinName, bool newInstance)
        {
            Func<ElementGathererProxy> activate;
            if (!AddinRepository.InstalledElementGatherers.TryGetValue(addinName, out activate))
                return null;

            ElementGathererProxy gatherer;
            if (newInstance || !kept.TryGetValue(addinName, out gatherer))
            {
                gatherer = activate();
                kept[addinName] = gatherer;
            }
            return gatherer;
        }
    }
}
