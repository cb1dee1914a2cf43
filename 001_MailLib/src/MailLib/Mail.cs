/*
 * Keeps user records as mail messages in an IMAP mailbox, with one folder per user name.
 * CreateUser makes the folder and mails a record to the mailbox itself. The subject holds the user
 * name and password, and the body holds the ipa value. It waits for the record to reach the Inbox,
 * moves it into the folder and prunes the folder. UserExists looks the folder up, and ReadUser
 * parses the record back out. All three share the client field and call Init first when it is
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ImapX;
using Email_Client;

namespace MailLib
{
    public class Mail
    {
        /// <summary>
        /// Shared IMAP connection for every method; Init sets it back to null when connect or login
        /// fails.
        /// </summary>
        private ImapClient client;
        private SmtpClient smtp;

        public bool Init()
        {
            client = new ImapClient("imap.gmail.com", true, true);

            if (client.Connect() && client.Login("store@mailbox.example", "YOUR_PASSWORD"))
                return true;
            else { client = null; return false; }
        }

        public bool CreateUser(string un, string pass, string ipa)
        {
            bool moved = false;
            if (client == null)
                Init();

            client.Folders.Add(un);

            // The subject format "user -un-/pass\" is the marker the later searches match on; the
            // body ends with "__+__" so ReadUser can cut the ipa value off there.
            MailMessage msg = new MailMessage("store@mailbox.example", "store@mailbox.example", "user -" + un + "-/" + pass + "\\", ipa+"__+__");
            smtp = new SmtpClient("smtp.gmail.com");
            smtp.SmtpServer = "smtp.gmail.com";

            smtp.SmtpPort = 25;
            smtp.Password = "YOUR_PASSWORD";
            smtp.UserName = "store@mailbox.example";
            ImapX.Folder f = client.Folders[un];
            smtp.SendMail(msg);

            // The record reaches the Inbox some time after it is sent: wait for it before it is moved.
            ImapX.Message[] msgs = client.Folders.Inbox.Search("ALL");
            // Polls the Inbox once a second, up to 30 times, until a message with this user's
            // marker appears; after that it goes on with whatever the last search returned.
            for (int wait = 0; wait < 30 && !Array.Exists(msgs, m => m.Subject.Contains("user -" + un + "-")); wait++)
            {
                System.Threading.Thread.Sleep(1000);
                msgs = client.Folders.Inbox.Search("ALL");
            }
            // Every matching message is moved, so repeated records for the same user all land in
            // the folder.
            for (int n = 0; n < msgs.Length; n++)
            {
                if (msgs[n].Subject.Contains("user -" + un + "-"))
                {
                   msgs[n].MoveTo(f);
                   moved = true;
                }
            }



            msgs = client.Folders[un].Search("ALL");
            int newest = -1;

            double newestAge = 12355312;
            DateTime now = DateTime.Now;
            // Keeps the matching message with the smallest age under three days; for ages of 10 s
            // and 3600 s, the 10 s message wins.
            for (int n = 0; n < msgs.Length; n++)
            {
                if (msgs[n].Subject.Contains("user -" + un + "-"))
                {
                    TimeSpan ts = now.Subtract(msgs[n].Date.Value);
                    if (ts.Days<3&&ts.TotalSeconds < newestAge)
                    {
                        newestAge = ts.TotalSeconds;
                        newest = n;
                    }
                }
            }

            // Every other message in the folder is removed, matching or not, so only the newest
            // record stays.
            if (msgs.Length > 1 && newest != -1)
            {
               for (int n = 0; n < msgs.Length; n++)
                   if (n != newest)
                       msgs[n].Remove();
            }

            return moved;

        }

       public bool UserExists(string un)
        {
            if (client == null)
                Init();
            ImapX.Folder f=client.Folders[un];
            if (f == null)
                return false;

            if (f.Name.Equals(un))
                return true;
            else
                return false;

        }

        public bool ReadUser(string un, out string pass, out string ipa)
        {
            if (client == null)
                Init();
            pass = "";
            ipa = "";
            ImapX.Message[] msgs = client.Folders[un].Search("ALL");
            for (int n = 0; n < msgs.Length; n++)
            {
                if (msgs[n].Subject.Contains("user -" + un + "-"))
                {
                    // For the subject "user -bob-/x1\", the text after the first slash is "x1\";
                    // cutting from the backslash leaves "x1".
                    pass = msgs[n].Subject.Substring(1+msgs[n].Subject.IndexOf("/"));
                    pass = pass.Remove(pass.IndexOf("\\"));

                    // Only the first matching message is read, and the method returns at once.
                    ipa = msgs[n].Body.Text.Substring(0, msgs[n].Body.Text.IndexOf("__+__"));
                    return true;
                }
            }

            return false;
        }
    }
}
