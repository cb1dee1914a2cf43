using System;
using MailLib;
using QuickEmailer;

// Registers a sharing account with MailLib, reads it back, then sends a notification with
// QuickEmailer through the SMTP server on the host given as the first argument (default 127.0.0.1).
class Program
{
    static void Main(string[] args)
    {
        var mail = new Mail();
        mail.CreateUser("walker", "secret1", "192.0.2.10");
        mail.ReadUser("walker", out string pass, out string ipa);
        Console.WriteLine("walker exists: " + mail.UserExists("walker") + ", password " + pass + ", address " + ipa);

        new EmailNotify("trips@example.org", "Trips", "walker@example.org", "Registered",
            "Your account walker is ready.", false, true, args.Length > 0 ? args[0] : "127.0.0.1", null, null).SendMessage();
        Console.WriteLine("notification sent");
    }
}
