/*
 * Tests that a behaviour add-in hands its rule inputs to InternalDoBehavior as a dictionary keyed
 * by its declared parameter names. RecordingBehavior declares a fixed parameter list and keeps the
 * bag it is given, so each test calls DoBehavior and then inspects Bag. Inputs pair with
 * parameters by position. A shorter input array, a null input array or a null parameter list
 * leaves keys out instead of throwing.
 */
using System.Collections.Generic;
using Depiction.API.Interface;
using Depiction.API.ValueObject;
using Depiction.Behavior.AddinView;
using Xunit;

namespace Depiction.Tests
{
    public class BehaviorParameterTests
    {
        /// <summary>A behaviour add-in that keeps the parameter bag it is run with.</summary>
        private class RecordingBehavior : BehaviorAddinView
        {
            private readonly ParameterInfo[] parameters;
            /// <summary>
            /// Replaced on every run, so it only ever holds the bag from the latest DoBehavior
            /// call.
            /// </summary>
            public Dictionary<string, object> Bag;

            public RecordingBehavior(ParameterInfo[] parameters) { this.parameters = parameters; }

            public override ParameterInfo[] Parameters { get { return parameters; } }
            public override string FriendlyName { get { return "Recording"; } }
            public override string Description { get { return "Recording"; } }

            protected override BehaviorResult InternalDoBehavior(IElement subscriber, Dictionary<string, object> parameterBag)
            {
                Bag = parameterBag;
                // Test one checks that this result comes back out of DoBehavior.
                return new BehaviorResult { SubscriberHasChanged = true };
            }
        }

        private static readonly ParameterInfo[] RouteParameters =
        {
            new ParameterInfo("DisplayName", typeof(string)),
            new ParameterInfo("Route", typeof(IElement)),
        };

        [Fact]
        public void RuleInputsReachTheBehaviourUnderTheirParameterKeysInOrder()
        {
            var behavior = new RecordingBehavior(RouteParameters);

            Assert.True(behavior.DoBehavior(null, new object[] { "Route A", 12.5 }).SubscriberHasChanged);
            // The double 12.5 lands under "Route" although that parameter is declared as IElement,
            // so pairing goes by position with no type check.
            Assert.Equal(new Dictionary<string, object> { { "DisplayName", "Route A" }, { "Route", 12.5 } }, behavior.Bag);
        }

        [Fact]
        public void MissingInputsOrParametersLeaveTheirKeysOut()
        {
            var behavior = new RecordingBehavior(RouteParameters);
            behavior.DoBehavior(null, new object[] { "Route A" });
            // Two parameters but one input: only the first key is filled, and "Route" is absent,
            // not null.
            Assert.Equal(new[] { "DisplayName" }, behavior.Bag.Keys);

            behavior.DoBehavior(null, null);
            Assert.Empty(behavior.Bag);

            // With no parameter list, no input has a key to go under, so the bag is empty.
            var withoutParameters = new RecordingBehavior(null);
            withoutParameters.DoBehavior(null, new object[] { "ignored" });
            Assert.Empty(withoutParameters.Bag);
        }
    }
}
