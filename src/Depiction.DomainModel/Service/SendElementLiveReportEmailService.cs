/*
 * Sends elements by e-mail (SMTP), one mail per element, as live reports that another copy of the
 * program reads back (LiveEmailReportReader): the subject is "name @ latitude, longitude" and each
 * line of the body is "property: value".
 */
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using Depiction.API.ExtensionMethods;
using Depiction.API.Interface;

namespace Depiction.DomainModel.Service
{
    public class SendElementLiveReportEmailService
    {
        public const string LocationSeparator = " @ ";

        public void SendElement(IElement element, string outgoingServerName, string toAddress, string fromAddress,
                                string username, string password, bool useAuthentication, bool useSsl)
        {
            var position = element.Position();
            var location = position == null ? string.Empty
                : string.Format(CultureInfo.InvariantCulture, "{0}, {1}", position.Latitude, position.Longitude);
            var body = new StringBuilder();
            foreach (var property in element.Properties.Where(p => p.Name != "Position" && p.Value != null))
                body.AppendLine(property.Name + ": " + System.Convert.ToString(property.Value, CultureInfo.InvariantCulture));
            Send(element.DisplayName() ?? element.ElementType, location, body.ToString(), outgoingServerName, toAddress, fromAddress,
                 username, password, useAuthentication, useSsl);
        }

        /// <param name="outgoingServerName">The SMTP server, as "host" or "host:port".</param>
        public void Send(string name, string location, string body, string outgoingServerName, string toAddress, string fromAddress,
                         string username, string password, bool useAuthentication, bool useSsl)
        {
            var server = outgoingServerName.Split(':');
            using (var client = new SmtpClient(server[0], server.Length > 1 ? int.Parse(server[1]) : 25) { EnableSsl = useSsl })
            using (var message = new MailMessage(fromAddress, toAddress, name + LocationSeparator + location, body))
            {
                if (useAuthentication) client.Credentials = new NetworkCredential(username, password);
                client.Send(message);
            }
        }
    }
}
