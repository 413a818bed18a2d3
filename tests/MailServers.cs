using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Backend.Tests
{
    /// <summary>
    /// Real mail servers on free 127.0.0.1 ports with their own files in a temp folder: dovecot (IMAP, user
    /// "scan" with password "secret", Maildir) and aiosmtpd (SMTP, every mail delivered into the Maildir Smtp).
    /// </summary>
    public class MailServers : IDisposable
    {
        public const string User = "scan", Password = "secret";
        public readonly int ImapPort = FreePort(), SmtpPort = FreePort();
        public readonly string Smtp;
        private readonly string dir = Programs.TempDir();
        private readonly Process dovecot, smtpd;

        public MailServers()
        {
            // Dovecot's login and mail processes must not run as root.
            bool root = Environment.UserName == "root";
            string mailUser = root ? "dovecot" : Environment.UserName;
            Directory.CreateDirectory(Path.Combine(dir, "home"));
            File.WriteAllText(Path.Combine(dir, "passwd"), User + ":{PLAIN}" + Password + "\n");
            File.WriteAllText(Path.Combine(dir, "dovecot.conf"), $@"base_dir = {dir}/run
state_dir = {dir}/run
log_path = {dir}/dovecot.log
protocols = imap
listen = 127.0.0.1
ssl = no
disable_plaintext_auth = no
default_login_user = {(root ? "dovenull" : mailUser)}
default_internal_user = {mailUser}
first_valid_uid = 1
mail_uid = {mailUser}
mail_gid = {mailUser}
passdb {{
  driver = passwd-file
  args = scheme=PLAIN {dir}/passwd
}}
userdb {{
  driver = static
  args = home={dir}/home/%u
}}
mail_location = maildir:~/Maildir
service imap-login {{
  inet_listener imap {{
    address = 127.0.0.1
    port = {ImapPort}
  }}
  inet_listener imaps {{
    port = 0
  }}
}}
");
            Process.Start("chmod", "777 " + Path.Combine(dir, "home")).WaitForExit();
            dovecot = Start("dovecot", $"-F -c {dir}/dovecot.conf");
            Smtp = Path.Combine(dir, "smtp");
            smtpd = Start("/usr/bin/python3", $"-m aiosmtpd -n -l 127.0.0.1:{SmtpPort} -c aiosmtpd.handlers.Mailbox {Smtp}");
            WaitFor(ImapPort);
            WaitFor(SmtpPort);
        }

        private static Process Start(string file, string args)
        {
            return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false });
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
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
        }
    }
}
