/*
 * Stand-in for the user's mail servers: a plain SMTP server that files each mail it receives in
 * the mailbox folder of each recipient (<folder>/<address>/<n>.eml), and a POP3 server that serves
 * those mailboxes (the user name is the address; any password is taken). No TLS.
 *   MailServer.exe [smtp port] [pop3 port] [mailbox folder]     (defaults 2525, 1110, a temp folder)
 * The program is pointed at it by the server names the user types: "localhost:2525" for sending,
 * "localhost:1110" for live reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MailServer
{
    public class MailStandIn : IDisposable
    {
        private readonly string folder;
        private readonly TcpListener smtp;
        private readonly TcpListener pop3;

        public MailStandIn(int smtpPort, int pop3Port, string folder)
        {
            this.folder = folder;
            smtp = new TcpListener(IPAddress.Loopback, smtpPort);
            pop3 = new TcpListener(IPAddress.Loopback, pop3Port);
            smtp.Start();
            pop3.Start();
            new Thread(() => Accept(smtp, ServeSmtp)) { IsBackground = true }.Start();
            new Thread(() => Accept(pop3, ServePop3)) { IsBackground = true }.Start();
        }

        public int SmtpPort { get { return ((IPEndPoint)smtp.LocalEndpoint).Port; } }
        public int Pop3Port { get { return ((IPEndPoint)pop3.LocalEndpoint).Port; } }

        private static void Accept(TcpListener listener, Action<StreamReader, StreamWriter> serve)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                new Thread(() =>
                {
                    using (client)
                    using (var stream = client.GetStream())
                    using (var reader = new StreamReader(stream, Encoding.ASCII))
                    using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
                    {
                        try { serve(reader, writer); }
                        catch (IOException) { }
                    }
                }) { IsBackground = true }.Start();
            }
        }

        private string Mailbox(string address)
        {
            var path = Path.Combine(folder, address.Trim().Trim('<', '>').ToLowerInvariant());
            Directory.CreateDirectory(path);
            return path;
        }

        private void ServeSmtp(StreamReader reader, StreamWriter writer)
        {
            var recipients = new List<string>();
            writer.WriteLine("220 localhost stand-in SMTP");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var verb = line.Split(' ')[0].ToUpperInvariant();
                // Commands are taken in any order and any number of times. RCPT before MAIL and
                // DATA with no recipients both get an answer here, where an SMTP server answers
                // 503. RSET answers 250 but keeps the recipients, which an SMTP server drops with
                // the mail transaction.
                if (verb == "EHLO" || verb == "HELO") writer.WriteLine("250 localhost");
                else if (verb == "MAIL") { recipients.Clear(); writer.WriteLine("250 OK"); }
                else if (verb == "RCPT") { recipients.Add(line.Substring(line.IndexOf(':') + 1)); writer.WriteLine("250 OK"); }
                else if (verb == "DATA")
                {
                    writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                    var data = new StringBuilder();
                    while ((line = reader.ReadLine()) != null && line != ".")
                        data.Append(line.StartsWith("..") ? line.Substring(1) : line).Append("\r\n");
                    foreach (var box in recipients.Select(Mailbox))
                        File.WriteAllText(Path.Combine(box, (Directory.GetFiles(box).Length + 1).ToString("D6") + ".eml"), data.ToString());
                    writer.WriteLine("250 OK");
                }
                else if (verb == "QUIT") { writer.WriteLine("221 Bye"); return; }
                else if (verb == "RSET" || verb == "NOOP") writer.WriteLine("250 OK");
                else writer.WriteLine("502 Command not implemented");
            }
        }

        private void ServePop3(StreamReader reader, StreamWriter writer)
        {
            string[] mails = new string[0];
            var deleted = new HashSet<int>();
            writer.WriteLine("+OK stand-in POP3");
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                var words = line.Split(' ');
                var verb = words[0].ToUpperInvariant();
                int n;
                // A number that is missing, past the end or of a deleted mail leaves numbered
                // false. LIST and UIDL then list every live mail, and RETR and DELE answer -ERR. A
                // POP3 server answers -ERR to such a number for LIST and UIDL as well.
                var numbered = words.Length > 1 && int.TryParse(words[1], out n) && n >= 1 && n <= mails.Length && !deleted.Contains(n);
                var index = numbered ? int.Parse(words[1]) : 0;
                // Every command works before USER and PASS, on an empty mailbox. A POP3 server
                // answers all but USER, PASS, CAPA and QUIT with -ERR until the user has logged
                // in.
                if (verb == "CAPA") { writer.WriteLine("+OK"); writer.WriteLine("USER"); writer.WriteLine("UIDL"); writer.WriteLine("."); }
                else if (verb == "USER") { mails = Directory.GetFiles(Mailbox(words[1])).OrderBy(f => f).ToArray(); writer.WriteLine("+OK"); }
                else if (verb == "PASS") writer.WriteLine("+OK");
                else if (verb == "STAT") writer.WriteLine("+OK {0} {1}", Live(mails, deleted).Count(), Live(mails, deleted).Sum(i => new FileInfo(mails[i - 1]).Length));
                else if (verb == "LIST" || verb == "UIDL")
                {
                    Func<int, string> describe = i => verb == "LIST" ? new FileInfo(mails[i - 1]).Length.ToString() : Path.GetFileNameWithoutExtension(mails[i - 1]);
                    if (numbered) { writer.WriteLine("+OK {0} {1}", index, describe(index)); continue; }
                    writer.WriteLine("+OK");
                    foreach (var i in Live(mails, deleted)) writer.WriteLine("{0} {1}", i, describe(i));
                    writer.WriteLine(".");
                }
                else if (verb == "RETR" && numbered)
                {
                    writer.WriteLine("+OK");
                    foreach (var text in File.ReadAllLines(mails[index - 1]))
                        writer.WriteLine(text.StartsWith(".") ? "." + text : text);
                    writer.WriteLine(".");
                }
                else if (verb == "DELE" && numbered) { deleted.Add(index); writer.WriteLine("+OK"); }
                else if (verb == "NOOP" || verb == "RSET") { if (verb == "RSET") deleted.Clear(); writer.WriteLine("+OK"); }
                else if (verb == "QUIT")
                {
                    foreach (var i in deleted) File.Delete(mails[i - 1]);
                    writer.WriteLine("+OK Bye");
                    return;
                }
                else writer.WriteLine("-ERR");
            }
        }

        private static IEnumerable<int> Live(string[] mails, HashSet<int> deleted)
        {
            return Enumerable.Range(1, mails.Length).Where(i => !deleted.Contains(i));
        }

        public void Dispose()
        {
            smtp.Stop();
            pop3.Stop();
        }

        public static void Main(string[] args)
        {
            var folder = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "DepictionMail");
            using (var server = new MailStandIn(args.Length > 0 ? int.Parse(args[0]) : 2525, args.Length > 1 ? int.Parse(args[1]) : 1110, folder))
            {
                Console.WriteLine("SMTP on localhost:{0}, POP3 on localhost:{1}, mailboxes in {2}. Press Enter to stop.", server.SmtpPort, server.Pop3Port, folder);
                Console.ReadLine();
            }
        }
    }
}
