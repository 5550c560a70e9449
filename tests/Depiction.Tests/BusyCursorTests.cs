/*
 * Checks that BusyCursorManager nests busy requests like a counter, that a dialog can force the
 * normal cursor until it releases that, and that the callback only hears actual changes.
 */
using System.Collections.Generic;
using Depiction.DomainModel.Entity;
using Xunit;

namespace Depiction.Tests
{
    public class BusyCursorTests
    {
        [Fact]
        public void TheBusyCursorShowsWhileACommandRunsUnlessADialogAsksForTheNormalOne()
        {
            var shown = new List<bool>();
            var cursor = new BusyCursorManager(shown.Add);

            cursor.SetBusy();
            cursor.SetBusy();
            cursor.ReleaseBusy();
            Assert.True(cursor.IsBusy);
            cursor.ForceNotBusy();
            Assert.False(cursor.IsBusy);
            cursor.ReleaseNotBusy();
            cursor.ReleaseBusy();
            cursor.ReleaseBusy();

            // Trace: first SetBusy shows true, the second SetBusy and first ReleaseBusy show
            // nothing, ForceNotBusy shows false, ReleaseNotBusy shows true again, the count
            // reaching zero shows false, and the extra ReleaseBusy shows nothing.
            Assert.Equal(new[] { true, false, true, false }, shown.ToArray());
            Assert.False(cursor.IsBusy);
        }
    }
}
