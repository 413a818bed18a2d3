/*
 * Tests the mail layer against the local SMTP and IMAP servers of the MailServers fixture: how the
 * IMAP importer filters and resumes, both SMTP exporters across every Export overload, failure
 * reporting, the async queue, and job link and error mails. Delivered mail is read back from the
 * files the SMTP server leaves in its "new" folder. Settings go through AdConfig. Values a run in
 * another AppDomain needs travel through AppDomain data slots, and test lambdas read them with
 * Data instead of capturing fixture fields.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MailKit;
using MailKit.Net.Imap;
using MeltaVex;
using MeltaVex.Config;
using MeltaVex.Domain;
using MeltaVex.Mail;
using MimeKit;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The Database collection keeps these tests from running in parallel with the other database
    /// classes, because they all create users and jobs in the same database.
    /// </summary>
    [Collection("Database")]
    public class MailTests : IClassFixture<MailServers>
    {
        private readonly MailServers servers;
        private readonly string pdf;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test rewrites scan.pdf and points
        /// the smtp settings at the fixture's server.
        /// </summary>
        public MailTests(MailServers servers)
        {
            this.servers = servers;
            pdf = Path.Combine(servers.Dir, "scan.pdf");
            File.WriteAllText(pdf, "%PDF-1.4 scan");
            // Kept in domain data so the static helpers can find them; WithEachExporter copies the
            // same slots into its second domain.
            AppDomain.CurrentDomain.SetData("smtp", servers.Smtp);
            AppDomain.CurrentDomain.SetData("pdf", pdf);
            AdConfig.Set("smtp_from", "docupro@localhost");
            AdConfig.Set("smtp_host", "127.0.0.1");
            AdConfig.Set("smtp_port", servers.SmtpPort.ToString());
            AdConfig.Set("smtp_admin", "admin@localhost");
        }

        /// <summary>
        /// Gives each user its own active group of the same name and returns the saved entity with
        /// its Id.
        /// </summary>
        private static AdUser User(string login, string email)
        {
            var group = Model<AdUserGroup>.Create(new AdUserGroup { Name = login, Active = true });
            return Model<AdUser>.Create(new AdUser { Login = login, Firstname = login, Lastname = login, Email = email, Active = true, IdUserGroup = group.Id });
        }

        private static string Data(string name)
        {
            return (string)AppDomain.CurrentDomain.GetData(name);
        }

        /// <summary>Mails the SMTP server received for an address.</summary>
        private static List<MimeMessage> Inbox(string to)
        {
            // Loads every stored message and keeps those with a recipient whose Address equals the
            // given string exactly, letter case included.
            return Directory.GetFiles(Path.Combine(Data("smtp"), "new")).Select(f => MimeMessage.Load(f))
                .Where(m => m.To.Mailboxes.Any(a => a.Address == to)).ToList();
        }

        private static bool HasPdf(MimeMessage m)
        {
            // Looks only at the attachment's file name, not its content.
            return m.BodyParts.OfType<MimePart>().Any(p => p.FileName == "scan.pdf");
        }

        private static MailExp Mailer()
        {
            // Records which exporter class GetMailExp chose in this domain, so WithEachExporter
            // can check both implementations ran.
            var mailer = MailExp.GetMailExp();
            AppDomain.CurrentDomain.SetData("exporter", mailer.GetType().Name);
            return mailer;
        }

        /// <summary>
        /// Runs a test here, where email.sender has its default "1" (MailKit), then in a second AppDomain with "0"
        /// (System.Net.Mail): Mono reads appSettings once per domain and its RefreshSection does nothing, so that
        /// domain gets its own copy of the config file, set through AppConfig before the first read.
        /// </summary>
        private void WithEachExporter(CrossAppDomainDelegate test)
        {
            // The new domain reads a private copy of the running config file, so changing
            // email.sender there leaves this domain's settings alone.
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Path.Combine(servers.Dir, "test.config") };
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, setup.ConfigurationFile, true);
            var domain = AppDomain.CreateDomain("email.sender 0", null, setup);
            try
            {
                // Runs inside the new domain before anything there has read appSettings.
                domain.DoCallBack(() => AppConfig.SetAppSetting("email.sender", "0"));
                domain.SetData("smtp", servers.Smtp);
                domain.SetData("pdf", pdf);
                // The same test runs here first and then in the new domain; each run leaves its
                // exporter name in its own domain's data.
                foreach (var d in new[] { AppDomain.CurrentDomain, domain })
                    d.DoCallBack(new Remote { Test = test }.Run);
                // If the config change had not taken effect, both domains would report the same
                // exporter name and this would fail.
                Assert.Equal("NewMailExporter MailExporter", AppDomain.CurrentDomain.GetData("exporter") + " " + domain.GetData("exporter"));
            }
            finally
            {
                // Unloading in finally drops the domain even when a run throws.
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// Serializable so DoCallBack can carry the instance, with its delegate, into the other
        /// domain.
        /// </summary>
        [Serializable]
        private class Remote
        {
            public CrossAppDomainDelegate Test;

            // xunit's assertion exceptions cannot cross AppDomains; their text can.
            public void Run()
            {
                try { Test(); }
                catch (Exception e) { throw new InvalidOperationException(e.ToString()); }
            }
        }

        [Fact]
        public void ImporterReturnsPdfMailsOfKnownUsersAndResumesAfterTheNewest()
        {
            // The email is stored in mixed case, while the mails below come from the lowercase
            // address, so matching senders to users must ignore case.
            User("anna", "Anna@Example.org");
            var now = DateTimeOffset.Now;
            using (var imap = new ImapClient())
            {
                imap.Connect("127.0.0.1", servers.ImapPort, false);
                imap.Authenticate(MailServers.User, MailServers.Password);
                // The second argument makes Scans a folder that can hold messages.
                var folder = imap.GetFolder(imap.PersonalNamespaces[0]).Create("Scans", true);
                void Put(string from, string subject, string file, DateTimeOffset date)
                {
                    var body = new BodyBuilder { TextBody = "scan" };
                    if (file != null)
                        body.Attachments.Add(file, new byte[] { 1, 2, 3 });
                    var message = new MimeMessage { Subject = subject, Date = date, Body = body.ToMessageBody() };
                    message.From.Add(MailboxAddress.Parse(from));
                    message.To.Add(MailboxAddress.Parse("scan@localhost"));
                    // Uses the message's Date as its internal date, so the server's dates follow
                    // the ones each Put call gives.
                    folder.Append(new AppendRequest(message, MessageFlags.None, message.Date));
                }
                // StartDate will be five days ago: "old" is before it, and the rest after it are a
                // PDF, a PDF whose clock reads earlier, a JPG, a mail with no attachment and one
                // from an unknown sender.
                Put("anna@example.org", "old", "scan.pdf", now.AddDays(-6));
                Put("anna@example.org", "pdf", "scan.pdf", now.AddDays(-4));
                // Sent an hour after the start, from five hours further west: its clock reads before the start.
                Put("anna@example.org", "west", "scan.pdf", now.AddDays(-5).AddHours(1).ToOffset(now.Offset - TimeSpan.FromHours(5)));
                Put("anna@example.org", "jpg", "photo.jpg", now.AddDays(-3));
                Put("anna@example.org", "none", null, now.AddDays(-2));
                Put("eve@example.org", "unknown", "scan.pdf", now.AddDays(-1));

                var importer = new ImapImporter("127.0.0.1", servers.ImapPort, false, MailServers.User, MailServers.Password);
                importer.SetFolder("Scans");
                // DateTime drops the offset, yet the west mail is still taken although its clock
                // reads four hours before this; only its instant, one hour after, counts.
                importer.StartDate = now.AddDays(-5).DateTime;
                var mails = importer.GetMessages();
                // Only PDF mails from known users are returned, in folder order: "west" is older
                // than "pdf" but was appended after it.
                Assert.Equal(new[] { "pdf", "west" }, mails.Select(m => m.Message.Subject));
                Assert.Equal("anna", mails[0].User.Login);

                // The newest mail; the next call returns only it, so the importer resumes after
                // the last mail it already returned.
                Put("anna@example.org", "later", "scan.pdf", now);
                // With this false the importer flags what it fetches as Deleted.
                importer.LeaveMessagesOnServer = false;
                Assert.Equal(new[] { "later" }, importer.GetMessages().Select(m => m.Message.Subject));

                folder.Open(FolderAccess.ReadOnly);
                var flags = folder.Fetch(0, -1, MessageSummaryItems.Envelope | MessageSummaryItems.Flags)
                    .Select(m => m.Envelope.Subject + ": " + m.Flags);
                // "old" before StartDate stays untouched, every mail the first run examined is
                // Seen, the unknown sender's is also Deleted, and "later", imported with
                // LeaveMessagesOnServer false, is Deleted without Seen.
                Assert.Equal("old: None; pdf: Seen; west: Seen; jpg: Seen; none: Seen; unknown: Seen, Deleted; later: Deleted", string.Join("; ", flags));
            }
        }

        [Fact]
        public void BothExportersDeliverEveryOverloadWithTheAttachment()
        {
            // One user with an address and one without, so the users overload must skip a null
            // email.
            User("bob", "bob@localhost");
            User("nomail", null);
            WithEachExporter(() =>
            {
                // Queried inside the callback instead of captured, because the delegate is
                // serialized into the other domain.
                var users = Model<AdUser>.FindMany(x => x.Login == "bob" || x.Login == "nomail").ToList();
                var files = new Dictionary<string, string> { { "scan.pdf", Data("pdf") } };
                using (var mailer = Mailer())
                {
                    string id = mailer.GetType().Name;
                    // Each address contains the exporter's class name, so the two runs fill
                    // separate inboxes and Single holds for each.
                    Assert.True(mailer.Export(new List<string> { id + "@localhost" }, "<p>list</p>", files, "Scan " + id), mailer.GetLastError());
                    Assert.True(mailer.Export("one" + id + "@localhost", "<p>one</p>", files), mailer.GetLastError());
                    // Succeeds although one of the users has no email address.
                    Assert.True(mailer.Export(users, "<p>users</p>", files), mailer.GetLastError());
                    var request = new MailRequest("request" + id + "@localhost", "<p>request</p>");
                    request.AddAttachment("scan.pdf", Data("pdf"));
                    Assert.True(mailer.Export(request), mailer.GetLastError());

                    // Only the list overload is given a subject, and its mail must carry it.
                    Assert.Equal("Scan " + id, Inbox(id + "@localhost").Single().Subject);
                    Assert.True(new[] { id, "one" + id, "request" + id }.All(to => HasPdf(Inbox(to + "@localhost").Single())));
                }
            });
            // The user with an address got one mail with the attachment from each exporter, two in
            // total.
            Assert.Equal(2, Inbox("bob@localhost").Count(HasPdf));
        }

        [Fact]
        public void UnreachableServerMakesExportFailWithTheReason()
        {
            // A port from Programs.FreePort where no server listens; each exporter's Export must
            // return false and leave a reason in GetLastError.
            AdConfig.Set("smtp_port", Programs.FreePort().ToString());
            WithEachExporter(() =>
            {
                using (var mailer = Mailer())
                {
                    Assert.False(mailer.Export("lost@localhost", "<p>lost</p>"));
                    Assert.NotEmpty(mailer.GetLastError());
                }
            });

            // An empty port leaves each client its default port; the client is still made.
            AdConfig.Set("smtp_port", "");
            WithEachExporter(() =>
            {
                using (var mailer = Mailer())
                {
                    // The result is ignored: only the error text matters, and it must come from
                    // sending, not from a missing client.
                    mailer.Export("lost@localhost", "<p>lost</p>");
                    Assert.NotEqual("SMTP connection is null", mailer.GetLastError());
                }
            });
        }

        [Fact]
        public async Task AsyncMailerSendsQueuedRequests()
        {
            // A ConcurrentBag because Completed may be called off the test thread; both expected
            // entries are Sent, so the bag's unordered ToArray still matches.
            var states = new ConcurrentBag<MailRequestState>();
            var first = new MailRequest("queued@localhost", "<p>first</p>") { Completed = (r, s) => states.Add(s) };
            var second = new MailRequest(new List<string> { "async1@localhost", "async2@localhost" }, "<p>second</p>") { Completed = (r, s) => states.Add(s) };
            second.AddAttachment("scan.pdf", pdf);

            // Add only queues the request; Count stays 1 until a Send runs.
            AsyncMailer.Add(first);
            Assert.Equal(1, AsyncMailer.Count());
            // Awaiting Send empties the whole queue, so the request added earlier is delivered
            // too, and Status ends as RanToCompletion.
            await AsyncMailer.Send(second);
            Assert.Equal(TaskStatus.RanToCompletion, AsyncMailer.Status);
            Assert.Equal(0, AsyncMailer.Count());
            Assert.Equal(new[] { MailRequestState.Sent, MailRequestState.Sent }, states.ToArray());
            Assert.Equal(MailRequestState.Sent, first.State);
            Assert.Single(Inbox("queued@localhost"));
            Assert.True(HasPdf(Inbox("async2@localhost").Single()));

            // A completion handler that throws ends its task; the next Send still goes out.
            await Assert.ThrowsAsync<InvalidOperationException>(() => AsyncMailer.Send(new MailRequest("thrown@localhost", "<p>thrown</p>") { Completed = (r, s) => throw new InvalidOperationException() }));
            await AsyncMailer.Send(new MailRequest("after@localhost", "<p>after</p>"));
            Assert.Single(Inbox("after@localhost"));
        }

        [Fact]
        public void LinkMailGoesToTheJobUserAndJobErrorToTheAdmin()
        {
            // ip_server and ssl_port make up the host part of the download link checked below.
            AdConfig.Set("ip_server", "10.0.0.5");
            AdConfig.Set("ssl_port", "8443");
            var template = Model<AdShareTemplate>.Create(new AdShareTemplate { Name = "mail" });
            // The finished job has a user to receive its link; the failed one has no user, only
            // the Information text the admin mail must quote.
            int done = Model<AdJob>.Create(new AdJob { IdUser = User("carol", "carol@localhost").Id, ShareTemplate = template }).Id;
            int failed = Model<AdJob>.Create(new AdJob { Information = "paper jam", ShareTemplate = template }).Id;
            using (var mailer = MailExp.GetMailExp())
            {
                Assert.True(new LinkMail(Model<AdJob>.FindUnique(x => x.Id == done), mailer).Export());
                Assert.True(new JobError(Model<AdJob>.FindUnique(x => x.Id == failed), mailer).Export());
            }

            // A Refresh read shows LinkMail saved the hash: job 12, for example, gets "12_"
            // followed by 30 letters or digits.
            string hash = Model<AdJob>.FindUnique(x => x.Id == done, CacheMode.Refresh).Hash;
            Assert.Matches("^" + done + "_[A-Za-z0-9]{30}$", hash);
            // The link joins https, ip_server, ssl_port and the saved hash.
            Assert.Contains("https://10.0.0.5:8443/docupro/site/downloadJob?id=" + hash, Inbox("carol@localhost").Single().HtmlBody);
            var error = Inbox("admin@localhost").Single();
            Assert.Contains("#" + failed + " - Error", error.Subject);
            Assert.Contains("paper jam", error.HtmlBody);
        }
    }
}
