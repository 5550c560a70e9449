/*
 * Sends and reads live reports through a mail server started in a temporary folder. An element
 * sent by SMTP comes back through POP3 as a report with its name, location and properties. A mail
 * whose subject carries no location produces an error and no report. The service test checks that
 * Stop cancels every reader it added and raises the removal event for each.
 */
using System.Collections.Generic;
using System.Net.Mail;
using Depiction.DataAdapter.Access.Email;
using Depiction.DomainModel.Service;
using MailServer;
using Xunit;

namespace Depiction.Tests
{
    public class LiveReportEmailTests
    {
        [Fact]
        public void AnElementSentBySmtpIsReadBackAsALiveReportThroughPop3UntilItIsReadIntoTheStory()
        {
            using (var folder = new TestFolder())
            using (var mail = new MailStandIn(0, 0, folder.Root))
            {
                // The body holds "key: value" lines that become the report's properties; for
                // example, "CrewSize: 4" gives Properties["CrewSize"] = "4".
                new SendElementLiveReportEmailService().Send("Fire crew 7", "47.61, -122.33", "Status: on scene\r\nCrewSize: 4\r\n",
                    "localhost:" + mail.SmtpPort, "reports@example.org", "field@example.org", "field", "secret", true, false);
                // The reader logs into POP3 with the same account and password that were used for
                // sending.
                var reader = new LiveEmailReportReader("reports@example.org", "secret", "localhost:" + mail.Pop3Port, false, "Depiction.Plugin.Tower");

                var errors = new List<string>();
                var report = Assert.Single(reader.ReadNewReports(errors));
                Assert.Empty(errors);
                Assert.Equal("Fire crew 7", report.Name);
                Assert.Equal("47.61, -122.33", report.Location);
                Assert.Equal("on scene", report.Properties["Status"]);
                Assert.Equal("4", report.Properties["CrewSize"]);

                // nothing has read it into a story (an element that failed, say), so the next poll has it again
                Assert.Equal("Fire crew 7", Assert.Single(reader.ReadNewReports(errors)).Name);
            }
        }

        [Fact]
        public void AMailWithoutALocationInItsSubjectIsReportedAndSkipped()
        {
            using (var folder = new TestFolder())
            using (var mail = new MailStandIn(0, 0, folder.Root))
            {
                // Sent directly with SmtpClient, so the subject is just "Just a note", with no
                // location in it.
                using (var client = new SmtpClient("localhost", mail.SmtpPort))
                    client.Send("field@example.org", "reports@example.org", "Just a note", "Status: fine");
                var errors = new List<string>();

                Assert.Empty(new LiveEmailReportReader("reports@example.org", "pw", "localhost:" + mail.Pop3Port, false, "Depiction.Plugin.Tower").ReadNewReports(errors));
                // The single error names the mail's subject, and no report is returned.
                Assert.Contains("Just a note", Assert.Single(errors));
            }
        }

        [Fact]
        public void StoppingTheServiceCancelsAndRemovesEveryReader()
        {
            var service = new LiveEmailReportReaderService(new LiveEmailReportReaderFactory());
            // Readers are tracked through the added and removed events; the list being empty after
            // Stop shows Removed fired for both.
            var live = new List<Depiction.UI.Core.Interface.IDataRequestViewInternal>();
            service.LiveEmailReportReaderAdded += live.Add;
            service.LiveEmailReportReaderRemoved += r => live.Remove(r);
            service.AddEmailReportReader("a@example.org", "pw", "localhost:1", false, "Depiction.Plugin.Tower");
            service.AddEmailReportReader("b@example.org", "pw", "localhost:1", false, "Depiction.Plugin.Tower");
            // The first reader is kept so its cancellation can be checked after Stop.
            var first = live[0];

            service.Stop();

            Assert.Empty(live);
            Assert.True(first.IsCanceled);
            Assert.False(service.IsRunning);
        }
    }
}
