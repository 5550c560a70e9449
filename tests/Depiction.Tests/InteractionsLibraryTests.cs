using System.IO;
using System.Linq;
using Depiction.Core;
using Depiction.DomainModel.Interaction;
using Xunit;

namespace Depiction.Tests
{
    [Collection("CommonData")]
    public class InteractionsLibraryTests
    {
        [Fact]
        public void TheShippedRulesReadAndTheOnesTheCodeNamesAreThere()
        {
            using (var folder = new TestFolder())
            {
                CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                var library = new InteractionsLibrary();

                var sight = library.PermanentInteractions.Single(o => o.Name == "Calculate line of sight arc when elevation data changes");
                Assert.Equal(new[] { ".Terrain", ".Range", ".Height", ".Orientation", ".Width", ".Resolution", ".HeightTolerance" },
                             sight.Behaviors["LineOfSightArc"].Select(p => p.ElementQuery));
                var keys = library.PermanentInteractions.SelectMany(r => r.Behaviors.Keys.Concat(r.Conditions.Keys)).Distinct().OrderBy(k => k);
                Assert.Equal(new[] { "DestroyZone", "FindRoute", "FluidFlow", "IntersectionCondition", "LineOfSightArc", "SetRouteHoverText", "SimpleFlood" }, keys);
                Assert.Empty(library.UserInteractions);
            }
        }

        [Fact]
        public void SavedUserRulesJoinThePermanentOnesOnceEach()
        {
            using (var folder = new TestFolder())
            {
                CommonData.depictionAccessInternalHandle.ApplicationPathService = folder;
                var library = new InteractionsLibrary();
                var permanent = library.PermanentInteractions.First();
                var samePermanent = InteractionRuleTests.Rule(permanent.Name, permanent.Publisher);
                samePermanent.Author = permanent.Author;
                library.UserInteractions.Add(samePermanent);
                library.UserInteractions.Add(InteractionRuleTests.Rule("Mine", "Depiction.Plugin.Shape", "Depiction.Plugin.Flood"));
                library.SaveUserInteractions();
                Assert.True(File.Exists(Path.Combine(folder.UserInteractionRulesDirectoryPath, "UserInteractions.xml")));

                var reloaded = new InteractionsLibrary();
                Assert.Equal(2, reloaded.UserInteractions.Count);
                var merged = reloaded.MergedInteractions.ToList();
                Assert.Equal(reloaded.PermanentInteractions.Count + 1, merged.Count);
                Assert.Contains(merged, r => r.Name == "Mine");
            }
        }
    }
}
