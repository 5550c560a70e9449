/*
 * Describes a rule that links a publisher element type to a list of subscriber types, with named
 * behaviors and conditions, each given as an array of element file parameters. ExecuteRule applies
 * the rule to one publisher and one subscriber, and KeyEquals and FunctionallyEquals offer two
 * separate comparisons.
 */
using System.Collections.Generic;

namespace Depiction.Core.Interface
{
    public interface IInteractionRule
    {
        string Publisher { get; set; }
        List<string> Subscribers { get; }
        Dictionary<string, IElementFileParameter[]> Behaviors { get; }
        Dictionary<string, IElementFileParameter[]> Conditions { get; }

        string Name { get; set; }
        string Description { get; set; }
        string Author { get; set; }
        void ExecuteRule(IElementInternal publisher, IElementInternal subscriber);
        bool KeyEquals(IInteractionRule other);
        bool FunctionallyEquals(IInteractionRule other);
    }
}
