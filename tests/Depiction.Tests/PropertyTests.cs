/*
 * Checks Property's Set and Clone on a "Height" property that starts at 12.5, with a rule that its
 * value be a double and one post-set action. A rejected value keeps the old value and weight and
 * returns a message with the display name and the rule's text. Setting the same value succeeds and
 * takes the new weight. A clone's action dictionary and arrays are separate from the original's.
 */
using System.Collections.Generic;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.API.Rule;
using Depiction.Core.Entity;
using Xunit;

namespace Depiction.Tests
{
    // Setting a new valid value reaches AllowedElementPropertyTypes, whose list names the WPF Color
    // type, so under Mono only the paths that stop before it run.
    public class PropertyTests
    {
        private static Property Height()
        {
            // Post-set actions map an action name to its arguments; here CreateShape takes
            // "Radius".
            var actions = new Dictionary<string, string[]> { { "CreateShape", new[] { "Radius" } } };
            return new Property("Height", "Height above ground", 12.5,
                                new IValidationRule[] { new DataTypeValidationRule(typeof(double), "Height must be a number") }, actions, true);
        }

        [Fact]
        public void AValueTheRulesRejectIsRefusedWithTheReasonAndTheOldValueStays()
        {
            var height = Height();

            var result = height.Set("tall", SetWeight.User);

            Assert.False(result.IsValid);
            Assert.Contains("Height above ground", result.Message);
            Assert.Contains("Height must be a number", result.Message);
            Assert.Equal(12.5, height.Value);
            // A fresh property carries SetWeight.Add, and the failed User set leaves it so.
            Assert.Equal(SetWeight.Add, height.SetWeight);
        }

        [Fact]
        public void SettingTheSameValueKeepsTheWeightOfTheSet()
        {
            var height = Height();

            // 12.5 equals the current value; the set still counts as valid, and the weight becomes
            // Behavior.
            Assert.True(height.Set(12.5, SetWeight.Behavior).IsValid);

            Assert.Equal(SetWeight.Behavior, height.SetWeight);
            Assert.Equal(12.5, height.Value);
        }

        [Fact]
        public void ACloneHasItsOwnPostSetActions()
        {
            var height = Height();

            var copy = (Property)height.Clone();
            // Changes an array element and adds a key on the copy. The original keeps one entry
            // holding "Radius", so the clone copies both the dictionary and each array.
            copy.PostSetActions["CreateShape"][0] = "Shape";
            copy.PostSetActions.Add("SetZOI", new string[0]);

            Assert.Equal(new[] { "Radius" }, height.PostSetActions["CreateShape"]);
            Assert.Single(height.PostSetActions);
        }
    }
}
