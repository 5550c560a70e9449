/*
 * Checks how InteractionRuleRepository finds rules by publisher type. A lookup returns that type's
 * rules in load order, and a type that only subscribes gets none. A second rule with a name
 * already held is not added, and removing a rule drops it from the lookup. Copying a type's rules
 * makes the copy subscribe wherever the original does and publish its own copy of the original's
 * rules.
 */
using System.Linq;
using Depiction.DomainModel.Interaction;
using Xunit;

namespace Depiction.Tests
{
    public class InteractionRuleRepositoryTests
    {
        [Fact]
        public void ThePublisherTypeSelectsItsRulesAndANameIsHeldOnce()
        {
            var repository = new InteractionRuleRepository();
            var flood = InteractionRuleTests.Rule("Flood", "Depiction.Plugin.Elevation", "Depiction.Plugin.Flood");
            var sight = InteractionRuleTests.Rule("Sight", "Depiction.Plugin.Elevation", "Depiction.Plugin.Antenna");
            var routes = InteractionRuleTests.Rule("Routes", "Depiction.Plugin.RoadNetwork", "Depiction.Plugin.RouteRoadNetwork");
            repository.LoadRules(new[] { flood, sight, routes });

            // Elevation publishes both Flood and Sight, listed in load order; the Flood type only
            // subscribes, so its lookup is empty.
            Assert.Equal(new[] { flood, sight }, repository.GetInteractionRules("Depiction.Plugin.Elevation"));
            Assert.Empty(repository.GetInteractionRules("Depiction.Plugin.Flood"));
            // The name "Flood" is already held, even though the publisher differs, so the rule is
            // refused and Count stays at 3.
            Assert.False(repository.AddInteractionRule(InteractionRuleTests.Rule("Flood", "Depiction.Plugin.Tower"), false));
            Assert.Equal(3, repository.Count);

            repository.RemoveInteractionRule(sight);
            Assert.Equal(new[] { flood }, repository.GetInteractionRules("Depiction.Plugin.Elevation"));
        }

        [Fact]
        public void ACopiedTypeSubscribesAndPublishesAsItsOriginal()
        {
            var repository = new InteractionRuleRepository();
            repository.LoadRules(new[]
                                     {
                                         InteractionRuleTests.Rule("Sight", "Depiction.Plugin.Elevation", "Depiction.Plugin.Antenna"),
                                         InteractionRuleTests.Rule("Block", "Depiction.Plugin.Antenna", "Depiction.Plugin.RoadNetwork")
                                     });

            // The Sight rule gains User.MyAntenna as a subscriber in place, and the Block rule is
            // copied with User.MyAntenna as its publisher, so Count goes from 2 to 3.
            repository.CopyInteractionRules("Depiction.Plugin.Antenna", "User.MyAntenna");

            Assert.Contains("User.MyAntenna", repository.GetInteractionRules("Depiction.Plugin.Elevation").Single().Subscribers);
            var copy = repository.GetInteractionRules("User.MyAntenna").Single();
            Assert.Equal(new[] { "Depiction.Plugin.RoadNetwork" }, copy.Subscribers);
            Assert.Equal(3, repository.Count);
        }
    }
}
