// Stand-in for the mail account that MailLib logs into (IMAP folders and SMTP delivery), a sign-in
// service that can't be had here. Its folders are folders under MAILBOX_DIR, its messages files in them.
using System;
using System.IO;

namespace ImapX
{
    internal static class Mailbox
    {
        internal static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("MAILBOX_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = Path.Combine(Path.GetTempPath(), "mapfinweb-mailbox");
                Directory.CreateDirectory(Path.Combine(dir, "INBOX"));
                return dir;
            }
        }

        /// <summary>Writes a message into a folder; the file name keeps arrival order.</summary>
        internal static void Deliver(string folder, string subject, string body)
        {
            DateTime now = DateTime.Now;
            string dir = Path.Combine(Root, folder);
            Directory.CreateDirectory(dir);
            string name = now.Ticks.ToString("D20") + "-" + Guid.NewGuid().ToString("N") + ".eml";
            File.WriteAllLines(Path.Combine(dir, name), new[] { now.ToString("o"), subject, body });
        }
    }

    public class ImapClient
    {
        public ImapClient(string host, bool useSsl, bool validateCertificate) { }

        public FolderCollection Folders { get; } = new FolderCollection();

        /// <summary>
        /// The host and SSL settings are ignored, and this only checks that the mailbox folder
        /// exists, whereas ImapX opens a connection to the given host.
        /// </summary>
        public bool Connect() { return Directory.Exists(Mailbox.Root); }

        /// <summary>
        /// Any user and password succeed here, whereas a real IMAP login fails when the server
        /// refuses the credentials.
        /// </summary>
        public bool Login(string user, string password) { return true; }
    }

    public class FolderCollection
    {
        public Folder Inbox { get { return new Folder("INBOX"); } }

        public Folder this[string name]
        {
            get { return Directory.Exists(Path.Combine(Mailbox.Root, name)) ? new Folder(name) : null; }
        }

        public Folder Add(string name)
        {
            Directory.CreateDirectory(Path.Combine(Mailbox.Root, name));
            return new Folder(name);
        }
    }

    public class Folder
    {
        internal Folder(string name) { Name = name; }

        public string Name { get; private set; }

        public Message[] Search(string query)
        {
            // The query is ignored and every message in the folder comes back, ordered by file
            // name and so by arrival; ImapX sends the query to the server and returns only the
            // matches.
            string[] files = Directory.GetFiles(Path.Combine(Mailbox.Root, Name), "*.eml");
            Array.Sort(files, StringComparer.Ordinal);
            return Array.ConvertAll(files, f => new Message(f));
        }
    }

    public class MessageBody
    {
        public string Text { get; internal set; }
    }

    public class Message
    {
        string path;

        internal Message(string path)
        {
            this.path = path;
            string[] lines = File.ReadAllLines(path);
            Date = DateTime.Parse(lines[0], null, System.Globalization.DateTimeStyles.RoundtripKind);
            Subject = lines[1];
            Body = new MessageBody { Text = string.Join("\n", lines, 2, lines.Length - 2) };
        }

        public string Subject { get; private set; }
        public DateTime? Date { get; private set; }
        public MessageBody Body { get; private set; }

        public bool MoveTo(Folder folder)
        {
            string dest = Path.Combine(Mailbox.Root, folder.Name, Path.GetFileName(path));
            File.Move(path, dest);
            path = dest;
            return true;
        }

        public bool Remove()
        {
            File.Delete(path);
            return true;
        }
    }
}

namespace Email_Client
{
    public class MailMessage
    {
        public MailMessage(string from, string to, string subject, string body)
        {
            From = from; To = to; Subject = subject; Body = body;
        }

        public string From { get; private set; }
        public string To { get; private set; }
        public string Subject { get; private set; }
        public string Body { get; private set; }
    }

    public class SmtpClient
    {
        public SmtpClient(string host) { SmtpServer = host; }

        public string SmtpServer { get; set; }
        public int SmtpPort { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>Delivers the message into the account's Inbox; its arrival time is its Date.</summary>
        public void SendMail(MailMessage msg)
        {
            ImapX.Mailbox.Deliver("INBOX", msg.Subject, msg.Body);
        }
    }
}
