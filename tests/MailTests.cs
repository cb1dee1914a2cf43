/*
 * Each test points MAILBOX_DIR at its own temporary folder, and Dispose deletes that folder after
 * the test. Because the environment variable is shared by the whole process, the assembly
 * attribute turns off parallel tests. Accounts are written with CreateUser and read back through
 * fresh Mail instances.
 */
using System;
using System.IO;
using System.Linq;
using MailLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // J19: the sharing accounts kept as messages in the mail account.
    public class MailTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "mailtest-" + Guid.NewGuid().ToString("N"));

        public MailTests() { Environment.SetEnvironmentVariable("MAILBOX_DIR", dir); }

        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void CreateUserThenReadUserGivesPasswordAndAddress()
        {
            var mail = new Mail();
            Assert.True(mail.CreateUser("alice", "secret1", "10.1.2.3"));

            // The account is found by new instances, so it is read from the mailbox folder and not
            // from the first object.
            Assert.True(new Mail().UserExists("alice"));
            Assert.True(new Mail().ReadUser("alice", out string pass, out string ipa));
            Assert.Equal("secret1", pass);
            Assert.Equal("10.1.2.3", ipa);
        }

        [Fact]
        public void UnknownUserDoesNotExist()
        {
            var mail = new Mail();
            mail.CreateUser("alice", "secret1", "10.1.2.3");
            Assert.False(mail.UserExists("bob"));
        }

        [Fact]
        public void SecondCreateUserKeepsOnlyTheNewestMessage()
        {
            var mail = new Mail();
            mail.CreateUser("alice", "old-pass", "10.0.0.1");
            mail.CreateUser("alice", "new-pass", "10.0.0.2");

            // Each user has a folder named after it, which holds one file after the second create.
            Assert.Single(Directory.GetFiles(Path.Combine(dir, "alice")));
            mail.ReadUser("alice", out string pass, out string ipa);
            Assert.Equal("new-pass", pass);
            Assert.Equal("10.0.0.2", ipa);
        }
    }
}
