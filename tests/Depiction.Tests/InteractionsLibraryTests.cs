/*
 * Saves user rules from an InteractionsLibrary into a fresh application folder, then reloads them
 * in a new library to check how user and permanent rules merge. One user rule repeats the first
 * permanent rule's name, publisher and author. After the reload both user rules are kept, yet the
 * merged list gains only "Mine", so the repeat counts once.
 */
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
        public void SavedUserRulesJoinThePermanentOnesOnceEach()
        {
            using (var folder = new TestFolder())
            {
                // Points application paths at the test folder, so the save lands in its user rules
                // directory and the second library reads that file back.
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
                // The merged count is the permanent count plus one, because the copy of a
                // permanent rule adds nothing.
                Assert.Equal(reloaded.PermanentInteractions.Count + 1, merged.Count);
                Assert.Contains(merged, r => r.Name == "Mine");
            }
        }
    }
}
