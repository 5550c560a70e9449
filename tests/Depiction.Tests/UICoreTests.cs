/*
 * Exercises several UI-core helpers without a window. It covers cloning and comparing interaction
 * view models, finding sample story files for the welcome screen, building tooltips for disabled
 * buttons, and copying embedded viewer resources into a web folder. The tests that use files work
 * inside a TestFolder, which is deleted when its using block ends.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Depiction.Resources;
using Depiction.UIElements.CustomControls;
using Depiction.UI.Core.ValueObject;
using Depiction.UI.Core.ViewModels;
using Xunit;

namespace Depiction.Tests
{
    public class UICoreTests
    {
        [Fact]
        public void AnInteractionsCopyKeepsItsOwnEditsAndIsTheSameInteractionByName()
        {
            var cause = new ElementViewModel { Name = "Flood", ElementType = "Flood" };
            var original = new InteractionViewModel { Name = "Flood closes roads", Cause = cause };
            original.AffectedElements.Add(new Selector<ElementViewModel> { IsSelected = true, Target = new ElementViewModel { ElementType = "Road" } });
            var behavior = new BehaviorOrConditionModel { Name = "DestroyRoad" };
            behavior.Queries.Add(new ParameterQueryModel { ElementQuery = ".Area", Type = "Value" });
            original.Behaviors.Add(behavior);

            // Clone must deep-copy the affected-element selectors, the behaviors and their
            // queries, because the edits below to the copy leave the original as it was. Cause
            // stays the same object in both.
            var copy = original.Clone();
            copy.AffectedElements[0].IsSelected = false;
            copy.Behaviors[0].Queries[0].ElementQuery = ".Depth";
            copy.Description = "edited";

            Assert.True(original.AffectedElements[0].IsSelected);
            Assert.Equal(".Area", original.Behaviors[0].Queries[0].ElementQuery);
            Assert.Null(original.Description);
            Assert.Same(cause, copy.Cause);
            // The two still compare equal, although their Descriptions now differ.
            Assert.Equal(original, copy);
            Assert.NotEqual(original, new InteractionViewModel { Name = "Other" });
        }

        [Fact]
        public void TheWelcomeScreenOffersTheStoryFilesOfASampleFolder()
        {
            using (var folder = new TestFolder())
            {
                var samples = Path.Combine(folder.Root, "Samples");
                Directory.CreateDirectory(samples);
                File.WriteAllText(Path.Combine(samples, "Seattle.dpn"), "");
                File.WriteAllText(Path.Combine(samples, "notes.txt"), "");
                File.WriteAllText(Path.Combine(samples, "Austin.dpn"), "");

                // Only files with the given extension count. The names lose the extension and come
                // back sorted, so Austin, written after Seattle, is first.
                var found = SampleFile.FindSamples(samples, ".dpn");

                Assert.Equal(new[] { "Austin", "Seattle" }, found.Select(s => s.Name));
                Assert.Equal(Path.Combine(samples, "Austin.dpn"), found[0].FilePath);
                // A folder that doesn't exist gives an empty list rather than an exception.
                Assert.Empty(SampleFile.FindSamples(Path.Combine(folder.Root, "none"), ".dpn"));
            }
        }

        [Fact]
        public void ADisabledButtonsTooltipSaysWhyTrialFirst()
        {
            // A pair's key says whether its reason applies; the first pair keyed true supplies the
            // text after the label.
            var reasons = new List<KeyValuePair<bool, string>>
                              {
                                  new KeyValuePair<bool, string>(false, "Select an element."),
                                  new KeyValuePair<bool, string>(true, "Apply changes first.")
                              };

            Assert.Equal("Send", ToolTipHelper.ToolTipDependentOnTrialMode("Send", true));
            // With false as the second argument, the trial-mode notice wins even though a reason
            // applies.
            Assert.Equal("Send\n" + ToolTipHelper.NotInTrialMode, ToolTipHelper.ToolTipDependentOnWhatever("Send", false, reasons));
            Assert.Equal("Send\nApply changes first.", ToolTipHelper.ToolTipDependentOnWhatever("Send", true, reasons));
            // With no applying reason, the label stands alone.
            Assert.Equal("Send", ToolTipHelper.ToolTipDependentOnWhatever("Send", true, reasons.Take(1)));
        }

        [Fact]
        public void PublishingToTheWebCopiesTheViewersPageAndFailsWithoutTheViewer()
        {
            using (var folder = new TestFolder())
            {
                var web = Path.Combine(folder.Root, "web");
                // The web folder is not made beforehand, so the copier creates it. Each key names
                // an embedded resource, and each value is the file name it is written to.
                DefaultResourceCopier.CopySpecificResourcesToDirectory(new Dictionary<string, string>
                                                                           {
                                                                               { "Depiction.Resources.Silverlight.Silverlight.js", "Silverlight.js" },
                                                                               { "Depiction.Resources.Silverlight.DepictionViewer.html", "DepictionViewer.html" }
                                                                           }, web);

                Assert.Contains("DepictionSilverlight.xap", File.ReadAllText(Path.Combine(web, "DepictionViewer.html")));
                Assert.Contains("createObject", File.ReadAllText(Path.Combine(web, "Silverlight.js")));
                // A resource name the assembly doesn't hold throws FileNotFoundException.
                Assert.Throws<FileNotFoundException>(() => DefaultResourceCopier.CopySpecificResourcesToDirectory(
                    new Dictionary<string, string> { { "Depiction.Resources.Silverlight.Missing.xap", "Missing.xap" } }, web));
            }
        }
    }
}
