/*
 * Sends a single email over SMTP, using either values stored in properties or values passed in
 * directly. The parameterless SendMessage checks that sender, recipient, subject, body and host
 * are set, then forwards every property to the overload. The overload builds the message, sets
 * credentials unless the send is anonymous, and sends it synchronously.
 */
using System;
using System.Net.Mail;

namespace QuickEmailer
{
    public class EmailNotify
    {
        //client config
        public string FromAddress { get; set; }
        public string FromName { get; set; }

        //smtp config
        public string ToAddress { get; set; }
        public string MessageSubject { get; set; }
        public string MessageBody { get; set; }
        public bool IsHtml { get; set; }
        public bool SmtpAnonymous { get; set; }
        public string SmtpHost { get; set; }
        public string SmtpUser { get; set; }
        public string SmtpPass { get; set; }

        //begin methods
        public EmailNotify() { }

        public EmailNotify(string fromAddress, string fromName, string toAddress, string messageSubject, string messageBody, bool isHtml, 
            bool smtpAnonymous, string smtpHost, string smtpUser, string smtpPass)
        {
            this.FromAddress = fromAddress;
            this.FromName = fromName;
            this.ToAddress = toAddress;
            this.MessageSubject = messageSubject;
            this.MessageBody = messageBody;
            this.IsHtml = isHtml;
            this.SmtpAnonymous = smtpAnonymous;
            this.SmtpHost = smtpHost;
            this.SmtpUser = smtpUser;
            this.SmtpPass = smtpPass;
        }

        //begin methods
        public void SendMessage()
        {
            // FromName, SmtpUser and SmtpPass are not checked here, so null values for them pass
            // straight to the overload.
            if (this.FromAddress != null && this.ToAddress != null && this.MessageSubject != null && this.MessageBody != null && this.SmtpHost != null)
            {
                SendMessage(this.FromAddress, this.FromName, this.ToAddress, this.MessageSubject, this.MessageBody, this.IsHtml, this.SmtpHost, this.SmtpAnonymous,
                    this.SmtpUser, this.SmtpPass);
            }
            else
                throw new Exception("Certain fields are required. See the documentation for more info.");
        }

        public void SendMessage(string fromAddr, string fromName, string to, string subject, string body, bool isHtml, string smtpHost, bool smtpAnonymous, string smtpUser, string smtpPass)
        {
            using MailMessage msg = new MailMessage();
            msg.From = new MailAddress(fromAddr, fromName);
            // The recipient is added as a string, so one value may hold several comma-separated
            // addresses.
            msg.To.Add(to);
            msg.Subject = subject;
            msg.Body = body;

            if (isHtml == true)
                msg.IsBodyHtml = true;

            using SmtpClient smtp = new SmtpClient();
            smtp.Host = smtpHost;

            // When smtpAnonymous is true, this credential keeps an empty user name and password.
            System.Net.NetworkCredential nc = new System.Net.NetworkCredential();
            if (!smtpAnonymous)
            {
                nc.UserName = smtpUser;
                nc.Password = smtpPass;
            }

            smtp.Credentials = nc;

            // Blocks until the server accepts the message; failures surface as exceptions to the
            // caller.
            smtp.Send(msg);
        }
    }
}
