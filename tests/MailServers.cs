using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Backend.Tests
{
    /// <summary>
    /// Real mail servers on free 127.0.0.1 ports with their own files in a temp folder: dovecot (IMAP, user
    /// "scan" with password "secret", Maildir) and aiosmtpd (SMTP, every mail delivered into the Maildir Smtp; it
    /// offers AUTH without requiring it, as a usual relay does, and refuses every login).
    /// </summary>
    public class MailServers : IDisposable
    {
        public const string User = "scan", Password = "secret";
        public readonly int ImapPort = Programs.FreePort(), SmtpPort = Programs.FreePort();
        public readonly string Smtp;
        public readonly string Dir = Programs.TempDir();
        private readonly Process dovecot, smtpd;

        public MailServers()
        {
            // Dovecot's login and mail processes must not run as root; as another user, all run as that user.
            bool root = Environment.UserName == "root";
            string mailUser = root ? "dovecot" : Environment.UserName;
            string mailGroup = root ? "dovecot" : Output("id", "-gn");
            Directory.CreateDirectory(Path.Combine(Dir, "home"));
            File.WriteAllText(Path.Combine(Dir, "passwd"), User + ":{PLAIN}" + Password + "\n");
            File.WriteAllText(Path.Combine(Dir, "dovecot.conf"), $@"base_dir = {Dir}/run
state_dir = {Dir}/run
log_path = {Dir}/dovecot.log
protocols = imap
listen = 127.0.0.1
ssl = no
disable_plaintext_auth = no
default_login_user = {(root ? "dovenull" : mailUser)}
default_internal_user = {mailUser}
default_internal_group = {mailGroup}
first_valid_uid = 1
mail_uid = {mailUser}
mail_gid = {mailGroup}
passdb {{
  driver = passwd-file
  args = scheme=PLAIN {Dir}/passwd
}}
userdb {{
  driver = static
  args = home={Dir}/home/%u
}}
mail_location = maildir:~/Maildir
service anvil {{
  chroot =
}}
service imap-login {{
  chroot =
  inet_listener imap {{
    address = 127.0.0.1
    port = {ImapPort}
  }}
  inet_listener imaps {{
    port = 0
  }}
}}
");
            Process.Start("chmod", "777 " + Path.Combine(Dir, "home")).WaitForExit();
            dovecot = Start("/usr/sbin/dovecot", $"-F -c {Dir}/dovecot.conf");
            Smtp = Path.Combine(Dir, "smtp");
            File.WriteAllText(Path.Combine(Dir, "smtpd.py"), $@"import threading
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult
Controller(Mailbox('{Smtp}'), hostname='127.0.0.1', port={SmtpPort},
           authenticator=lambda *args: AuthResult(success=False), auth_require_tls=False).start()
threading.Event().wait()
");
            smtpd = Start("/usr/bin/python3", Path.Combine(Dir, "smtpd.py"));
            WaitFor(ImapPort);
            WaitFor(SmtpPort);
        }

        private static string Output(string file, string args)
        {
            using (var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true }))
                return p.StandardOutput.ReadToEnd().Trim();
        }

        private static Process Start(string file, string args)
        {
            return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
        }

        private static void WaitFor(int port)
        {
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            foreach (var p in new[] { dovecot, smtpd })
            {
                // SIGTERM lets dovecot's master stop its child processes too.
                Process.Start("kill", p.Id.ToString()).WaitForExit();
                p.WaitForExit();
            }
            Directory.Delete(Dir, true);
        }
    }
}
