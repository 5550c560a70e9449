/*
 * Checks CopyName.CopyToNewUniqueName: a taken name gets the lowest free " (n)" suffix, counting
 * from 2. The third argument bounds how many numbered names are tried. One try gives "(2)". With
 * two tries, "(2)" and "(3)" are both taken, so the result is null.
 */
using Depiction.VisualModel.Factory;
using Xunit;

namespace Depiction.Tests
{
    public class InteractionImportTests
    {
        [Fact]
        public void AnImportedInteractionWhoseNameIsTakenGetsTheFirstFreeNumberedName()
        {
            Assert.Equal("Flood closes roads (3)", CopyName.CopyToNewUniqueName("Flood closes roads", new[] { "Flood closes roads", "Flood closes roads (2)", "Other" }, 100));
            Assert.Equal("Flood (2)", CopyName.CopyToNewUniqueName("Flood", new[] { "Flood" }, 1));
            Assert.Null(CopyName.CopyToNewUniqueName("Flood", new[] { "Flood", "Flood (2)", "Flood (3)" }, 2));
        }
    }
}
