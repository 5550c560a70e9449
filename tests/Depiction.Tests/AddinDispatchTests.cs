/*
 * Registers test behaviours and conditions under keys in AddinRepository's shared static
 * dictionaries, runs them through ActionRunner or an interaction rule, and checks what each
 * recorded. Every key is added inside the test and removed in a finally block, so a failing
 * assertion cannot leave an add-in behind for other tests. The xUnit collection attribute keeps
 * these tests from running in parallel with others in the same collection that touch the same
 * dictionaries.
 */
using System.Collections.Generic;
using System.Linq;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Behavior.HostView;
using Depiction.Condition.HostView;
using Depiction.Core.Interface;
using Depiction.DomainModel.Interaction;
using Depiction.DomainModel.Repository;
using Xunit;

namespace Depiction.Tests
{
    // Element actions and rules reach the add-ins AddinRepository holds by key. No element is made
    // (an IElement implementation does not load here), so the actions run without one.
    [Collection("AddinRepository")]
    public class AddinDispatchTests
    {
        private class RecordingBehavior : BehaviorHostView
        {
            /// <summary>
            /// Each DoBehavior call appends its input array, so tests can count the runs and
            /// inspect the exact arguments passed.
            /// </summary>
            public readonly List<object[]> Runs = new List<object[]>();

            /// <summary>
            /// The single parameter is declared as a Distance, so rule values aimed at this
            /// behaviour are expected to arrive converted to that type.
            /// </summary>
            public override ParameterInfo[] Parameters { get { return new[] { new ParameterInfo("Height", typeof(Distance)) }; } }
            public override string FriendlyName { get { return "Recording"; } }
            public override string Description { get { return "Recording"; } }

            public override BehaviorResult DoBehavior(IElement subscriber, object[] inputParameters)
            {
                Runs.Add(inputParameters);
                return new BehaviorResult();
            }
        }

        private class FixedCondition : ConditionHostView
        {
            /// <summary>
            /// Evaluate returns this field unchanged; it starts false, which lets a test show a
            /// rule being blocked before it sets the field to true.
            /// </summary>
            public bool Result;
            public ParameterInfo[] Parameters { get { return new ParameterInfo[0]; } }
            public bool Evaluate(IElement triggerElement, IElement affectedElement, object[] inputParameters) { return Result; }
        }

        [Fact]
        public void AnActionRunsTheBehaviourOfItsKey()
        {
            var chosen = new RecordingBehavior();
            var other = new RecordingBehavior();
            AddinRepository.InstalledBehaviors["Test.Chosen"] = chosen;
            AddinRepository.InstalledBehaviors["Test.Other"] = other;
            try
            {
                // The "." argument ends up as the one null entry in the recorded run, with null
                // passed as the element.
                new ActionRunner().RunActions(null, new Dictionary<string, string[]> { { "Test.Chosen", new[] { "." } } }, true);

                Assert.Equal(new[] { new object[] { null } }, chosen.Runs);
                // The other registered behaviour must stay unrun, showing that dispatch picks by
                // key and not by position or type.
                Assert.Empty(other.Runs);
                // A key with nothing installed under it throws KeyNotFoundException instead of
                // being skipped.
                Assert.Throws<KeyNotFoundException>(() => new ActionRunner().RunActions(null, new Dictionary<string, string[]> { { "Test.Missing", new string[0] } }, true));
            }
            finally
            {
                AddinRepository.InstalledBehaviors.Remove("Test.Chosen");
                AddinRepository.InstalledBehaviors.Remove("Test.Other");
            }
        }

        [Fact]
        public void ARuleRunsItsBehavioursWhenItsConditionsHoldWithValuesOfTheParameterTypes()
        {
            var behavior = new RecordingBehavior();
            var condition = new FixedCondition();
            AddinRepository.InstalledBehaviors["Test.Raise"] = behavior;
            AddinRepository.InstalledConditions["Test.Gate"] = condition;
            var rule = InteractionRuleTests.Rule("Raise", "Depiction.Plugin.Elevation", "Depiction.Plugin.Tower");
            rule.Conditions.Add("Test.Gate", new IElementFileParameter[0]);
            rule.Behaviors.Add("Test.Raise", new IElementFileParameter[] { new ElementFileParameter { Type = ElementFileParameterType.Value, ElementQuery = "12 m" } });
            try
            {
                // The condition still returns false here, so the rule must not run its behaviour.
                rule.ExecuteRule(null, null);
                Assert.Empty(behavior.Runs);

                condition.Result = true;
                rule.ExecuteRule(null, null);
                // Single() also asserts that exactly one run happened after the condition was
                // switched on.
                Assert.Equal(12, ((Distance)behavior.Runs.Single()[0]).GetValue(MeasurementSystemAndScale.Metric), 6);
            }
            finally
            {
                AddinRepository.InstalledBehaviors.Remove("Test.Raise");
                AddinRepository.InstalledConditions.Remove("Test.Gate");
            }
        }
    }
}
