using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using QuickEmailer;
using Xunit;

namespace Tests
{
    /// <summary>Runs Debian's aiosmtpd on 127.0.0.1:25, keeping what it receives in a maildir.</summary>
    public sealed class SmtpServer : IDisposable
    {
        public readonly string MailDir = Path.Combine(Path.GetTempPath(), "smtp-" + Guid.NewGuid().ToString("N"));
        readonly Process server;

        public SmtpServer()
        {
            // The Mailbox handler writes each received message into the maildir given as the last
            // argument.
            server = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m aiosmtpd -n -c aiosmtpd.handlers.Mailbox -l 127.0.0.1:25 " + MailDir) { UseShellExecute = false });
            // Polls up to 100 times, 100 ms apart (about ten seconds), and returns on the first
            // TCP connect that succeeds.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", 25)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("aiosmtpd did not start on 127.0.0.1:25");
        }

        public string[] Received()
        {
            string dir = Path.Combine(MailDir, "new");
            // Before the first delivery the "new" folder may not exist yet, so an empty array is
            // returned.
            return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }

    // J20: one e-mail through a real SMTP server.
    public class EmailNotifyTests : IClassFixture<SmtpServer>
    {
        readonly SmtpServer smtp;

        public EmailNotifyTests(SmtpServer smtp) { this.smtp = smtp; }

        [Fact]
        public void SendMessageDeliversOneMessage()
        {
            int before = smtp.Received().Length;
            new EmailNotify("trips@example.org", "Trips", "friend@example.org", "Arrived", "<b>Home</b>", true,
                true, "127.0.0.1", null, null).SendMessage();

            string[] received = smtp.Received();
            Assert.Equal(before + 1, received.Length);
            string text = File.ReadAllText(received[received.Length - 1]);
            Assert.Contains("From: \"Trips\" <trips@example.org>", text);
            Assert.Contains("To: friend@example.org", text);
            Assert.Contains("Subject: Arrived", text);
            Assert.Contains("Content-Type: text/html", text);
            Assert.Contains("<b>Home</b>", text);
        }

        [Fact]
        public void MissingFieldIsRefused()
        {
            var notify = new EmailNotify { FromAddress = "trips@example.org", ToAddress = "friend@example.org", MessageBody = "x", SmtpHost = "127.0.0.1" };
            // Assert.Throws passes only when the exception's type is exactly Exception, not a
            // subclass.
            var e = Assert.Throws<Exception>(() => notify.SendMessage());
            Assert.StartsWith("Certain fields are required", e.Message);
        }
    }
}
