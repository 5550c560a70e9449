/*
 * Stores interaction rules behind read-only access, with lookup by element type and copying of
 * rules from one type to another. AddInteractionRule reports success as a bool and has an overload
 * with a runInteractions flag, and LoadRules adds many rules at once.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Depiction.Core.Interface
{
    public interface IInteractionRuleRepository
    {
        bool AddInteractionRule(IInteractionRule rule);
        bool AddInteractionRule(IInteractionRule rule, bool runInteractions);
        void RemoveInteractionRule(IInteractionRule rule);
        void LoadRules(IEnumerable<IInteractionRule> interactionRulesToAdd);
        IInteractionRule[] GetInteractionRules(string elementType);
        ReadOnlyCollection<IInteractionRule> InteractionRules { get; }
        int Count { get; }
        void CopyInteractionRules(string type, string elementType);
        void Clear();
    }
}
