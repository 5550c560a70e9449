/*
 * Live reports by e-mail: a reader watches one POP3 mailbox (through MailKit) and turns each new
 * mail into an element of the chosen type in the story. A mail's subject is "name @ location",
 * the location being anything the story's geocoder finds (an address or "latitude, longitude");
 * each "property: value" line of its body sets that property of the element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Depiction.API;
using Depiction.API.Enums;
using Depiction.API.Interface;
using Depiction.Core;
using Depiction.DomainModel;
using Depiction.DomainModel.Service;
using Depiction.Resources;
using Depiction.UI.Core.Interface;
using MailKit.Net.Pop3;
using MailKit.Security;

namespace Depiction.DataAdapter.Access.Email
{
    /// <summary>One mail read from the mailbox: the name and location from its subject, the properties from its body.</summary>
    public class EmailReport
    {
        public string Name { get; private set; }
        public string Location { get; private set; }
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();
        /// <summary>The mail's id in the mailbox.</summary>
        public string Uid { get; internal set; }

        /// <exception cref="FormatException">The subject has no "name @ location".</exception>
        public static EmailReport Parse(string subject, string body)
        {
            var at = (subject ?? "").LastIndexOf(SendElementLiveReportEmailService.LocationSeparator, StringComparison.Ordinal);
            if (at < 0) throw new FormatException(string.Format(StringConstants.ErrorParsingEmailSubject, subject));
            var report = new EmailReport
            {
                Name = subject.Substring(0, at).Trim(),
                Location = subject.Substring(at + SendElementLiveReportEmailService.LocationSeparator.Length).Trim()
            };
            foreach (var line in (body ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var colon = line.IndexOf(':');
                if (colon > 0) report.Properties[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            return report;
        }
    }

    public class LiveEmailReportReader : IDataRequestViewInternal
    {
        private readonly string userName;
        private readonly string password;
        private readonly string pop3Server;
        private readonly bool useSsl;
        private readonly HashSet<string> readMessages = new HashSet<string>();

        public LiveEmailReportReader(string userName, string password, string pop3Server, bool useSsl, string elementType)
        {
            this.userName = userName;
            this.password = password;
            this.pop3Server = pop3Server;
            this.useSsl = useSsl;
            ElementType = elementType;
        }

        public string ElementType { get; private set; }
        public string DisplayName { get { return string.Format("Live reports from {0}", userName); } }
        public string ToolTipText { get { return DisplayName + " on " + pop3Server; } }
        public string HoverText { get { return ToolTipText; } }
        public bool IsCanceled { get; private set; }

        public event Action<LiveEmailReportReader> Canceled;

        public void Cancel()
        {
            IsCanceled = true;
            Canceled?.Invoke(this);
        }

        /// <summary>
        /// Reads the mails not read before; a mail that can't be parsed is logged and left. The reports are
        /// marked read once ReadIntoStory has read them into the story.
        /// </summary>
        /// <param name="errors">Receives one message per mail that could not be parsed.</param>
        public List<EmailReport> ReadNewReports(List<string> errors)
        {
            var reports = new List<EmailReport>();
            var server = pop3Server.Split(':');
            using (var client = new Pop3Client())
            {
                client.Connect(server[0], server.Length > 1 ? int.Parse(server[1]) : (useSsl ? 995 : 110),
                               useSsl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
                client.Authenticate(userName, password);
                var uids = client.GetMessageUids();
                for (var i = 0; i < uids.Count && !IsCanceled; i++)
                {
                    if (readMessages.Contains(uids[i])) continue;
                    var message = client.GetMessage(i);
                    try
                    {
                        var report = EmailReport.Parse(message.Subject, message.TextBody);
                        report.Uid = uids[i];
                        reports.Add(report);
                    }
                    catch (FormatException ex)
                    {
                        readMessages.Add(uids[i]);
                        errors.Add(ex.Message);
                    }
                }
                client.Disconnect(true);
            }
            return reports;
        }

        /// <summary>
        /// Reads the new mails and adds an element of the reader's type to the story for each; a report that
        /// fails (a property value that does not convert, say) is told and costs only itself.
        /// </summary>
        public void ReadIntoStory()
        {
            var errors = new List<string>();
            var elements = new List<IElement>();
            var reports = ReadNewReports(errors);
            foreach (var report in reports)
            {
                try
                {
                    var element = CreateElement(report, errors);
                    if (element != null) elements.Add(element);
                }
                catch (Exception ex)
                {
                    errors.Add(ex.Message);
                }
            }
            foreach (var error in errors)
                DepictionAccess.NotificationService.SendNotification(error);
            if (elements.Count > 0 && !IsCanceled)
                CommonData.Story.ElementRepository.AddElementList(elements, DisplayName, SourceType.Email, true);
            readMessages.UnionWith(reports.Select(r => r.Uid));
        }

        private IElement CreateElement(EmailReport report, List<string> errors)
        {
            var located = DomainAccess.DepictionGeocoder.GeocodeAddress(report.Location);
            if (!located.IsValid)
            {
                errors.Add(string.Format(StringConstants.ErrorParsingEmailLocation, report.Location));
                return null;
            }
            var element = CommonData.ElementLibrarian.CreateElement(ElementType);
            element.SetPosition(located.Position);
            var values = new Dictionary<string, string>(report.Properties) { ["DisplayName"] = report.Name };
            foreach (var value in values.Where(v => v.Key != "Position"))
            {
                var property = element.GetProperty(value.Key);
                if (property == null)
                    element.AddProperty(DepictionAccess.PropertyFactory.CreateProperty(value.Key, value.Key, value.Value, null, null, true, true));
                else if (property.PropertyType == typeof(string))
                    property.Set(value.Value, SetWeight.User);
                else
                    property.Set(System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(value.Value), SetWeight.User);
            }
            return element;
        }
    }

    public class LiveEmailReportReaderFactory
    {
        public virtual LiveEmailReportReader CreateReader(string userName, string password, string pop3Server, bool useSsl, string elementType)
        {
            return new LiveEmailReportReader(userName, password, pop3Server, useSsl, elementType);
        }
    }
}
