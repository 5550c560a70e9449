using System;
using System.IO;
using System.Linq;
using Depiction.Core.Interface;
using Depiction.Core.Service;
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

            Assert.Equal(new[] { flood, sight }, repository.GetInteractionRules("Depiction.Plugin.Elevation"));
            Assert.Empty(repository.GetInteractionRules("Depiction.Plugin.Flood"));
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

            repository.CopyInteractionRules("Depiction.Plugin.Antenna", "User.MyAntenna");

            Assert.Contains("User.MyAntenna", repository.GetInteractionRules("Depiction.Plugin.Elevation").Single().Subscribers);
            var copy = repository.GetInteractionRules("User.MyAntenna").Single();
            Assert.Equal(new[] { "Depiction.Plugin.RoadNetwork" }, copy.Subscribers);
            Assert.Equal(3, repository.Count);
        }

        [Fact]
        public void TheStorysRulesAreSavedAndLoadedAsTheStoryFolderKeepsThem()
        {
            var repository = new InteractionRuleRepository();
            var flood = InteractionRuleTests.Rule("Flood", "Depiction.Plugin.Elevation", "Depiction.Plugin.Flood");
            flood.Behaviors.Add("SimpleFlood", new[] { (IElementFileParameter)new ElementFileParameter { ElementQuery = ".Terrain" } });
            repository.LoadRules(new[] { flood, InteractionRuleTests.Rule("Routes", "Depiction.Plugin.RoadNetwork") });
            var folder = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid());
            try
            {
                SerializationService.SerializeToFolder("InteractionRules", repository, "InteractionRules.xml", folder);
                var loaded = SerializationService.DeserializeFromFolder<InteractionRuleRepository>("InteractionRules", "InteractionRules.xml", folder);

                Assert.Equal(2, loaded.Count);
                Assert.True(loaded.GetInteractionRules("Depiction.Plugin.Elevation").Single().FunctionallyEquals(flood));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
