/*
 * Runs an element's actions (create, click, delete, zone-of-influence and property post-set
 * actions): each names a behaviour add-in by its key and lists element queries whose values are
 * the behaviour's inputs, in the order of its parameters.
 */
using System.Collections.Generic;
using System.Linq;
using Depiction.API.Interface;
using Depiction.Core;
using Depiction.Core.Interface;
using Depiction.DomainModel.Repository;

namespace Depiction.DomainModel.Interaction
{
    public class ActionRunner : IActionRunner
    {
        /// <summary>
        /// Hands the element and the values of each action's queries to the action's behaviour;
        /// when one of them changed the element and runInteractionsIfHasChanged, the element then
        /// raises its interactions.
        /// </summary>
        public void RunActions(IElement element, IEnumerable<KeyValuePair<string, string[]>> actions, bool runInteractionsIfHasChanged)
        {
            var changed = false;
            foreach (var action in actions.ToList())
            {
                var inputs = (action.Value ?? new string[0]).Select(query => ResolveQuery(element, query)).ToArray();
                changed |= AddinRepository.GetBehavior(action.Key).DoBehavior(element, inputs).SubscriberHasChanged;
            }
            if (changed && runInteractionsIfHasChanged)
                element.UpdateInteractions();
        }

        /// <summary>
        /// The value of an element query: "." is the element, ".Name" its property Name, "#Tag" the
        /// story's first element with the tag and "#Tag.Name" that element's property Name. What is
        /// not there reads as null.
        /// </summary>
        public static object ResolveQuery(IElement element, string query)
        {
            var path = query;
            if (query.StartsWith("#"))
            {
                var dot = query.IndexOf('.');
                var tag = dot < 0 ? query.Substring(1) : query.Substring(1, dot - 1);
                element = CommonData.Story == null ? null : CommonData.Story.Tags.GetFirstElementByTag(tag);
                path = dot < 0 ? "." : query.Substring(dot);
            }
            if (element == null || path == ".") return element;
            var property = element.GetProperty(path.TrimStart('.'));
            return property == null ? null : property.Value;
        }
    }
}
