using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>
    /// Mail, FTP and the upstream proxy through the program as a user starts it, against Debian's
    /// servers on this machine. A relay connects upstream to the port it listens on, so the mail
    /// servers are on [::1]; the FTP server (whose passive replies are IPv4 only) is set on the
    /// FTP page, which relays to port 21 of the address given, here one of 127/8.
    /// </summary>
    public class NetTests
    {
        /// <summary>
        /// Mail sent through the SMTP relay and read through the POP3 and IMAP relays of the mail
        /// mode, the SMTP and IMAP sessions idling a while, its From header missing the closing
        /// '>'; it shows in the mail archive, where Remove takes it off and leads back to the
        /// archive.
        /// </summary>
        [Fact]
        public void MailSentAndReadThroughTheMailModeShowsInItsMailArchive()
        {
            int smtp = TestEnv.FreePort(), pop3 = TestEnv.FreePort(), imap = TestEnv.FreePort(), http = TestEnv.FreePort();
            string tag = Guid.NewGuid().ToString("N");
            using (MailServers servers = new MailServers("::1", smtp, pop3, "netbob@example.org", imap))
            using (new ProgramRun("mailaegis", "<config><http-server><port>" + http + "</port></http-server>" + TestEnv.KDClientConfig()
                + "<proxy-pop3><enabled>true</enabled><port>" + pop3 + "</port><host>::1</host></proxy-pop3>"
                + "<proxy-imap><enabled>true</enabled><port>" + imap + "</port><host>::1</host></proxy-imap>"
                + "<proxy-smtp><enabled>true</enabled><port>" + smtp + "</port><host>::1</host></proxy-smtp></config>"))
            {
                ProtoTests.sendMail(smtp, "netbob@example.org", "hello " + tag, 6000, "Alice <protoalice@example.org");
                Assert.Contains("body of hello " + tag, imapFetch(imap, "netbob@example.org", "pw", 6000));
                Assert.Contains("body of hello " + tag, ProtoTests.pop3Retrieve(pop3, "netbob@example.org", "pw"));
                // the mail mode's archive page signs in by HTTP basic authentication
                string auth = "Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("admin:admin"));
                Assert.True(ProtoEnv.WaitUntil(() => Regex.IsMatch(web(http, "/mailarchive", null, auth),
                    "Sent Messages.* netbob@example.org hello " + tag + " .*Received Messages.* protoalice@example.org hello " + tag)));

                string ids = string.Join("&", Regex.Matches(TestEnv.Web(http, "GET /mailarchive", null, null, auth),
                    "name=\"(recvid|sentid)\" value=\"(\\d+)\"").Cast<Match>().Select(m => m.Groups[1].Value + "=" + m.Groups[2].Value));
                string removed = TestEnv.Web(http, "POST /removemail", null, ids, auth);
                Assert.Contains("Location: /mailarchive", removed);
                Assert.DoesNotContain("hello " + tag, web(http, "/mailarchive", null, auth));
            }
        }

        /// <summary>Every mail's text through IMAP at port; the session idles pauseMillis after the login.</summary>
        private static string imapFetch(int port, string user, string password, int pauseMillis)
        {
            using (TcpClient c = new TcpClient("127.0.0.1", port))
            {
                c.GetStream().ReadTimeout = 20000;
                StreamReader r = new StreamReader(c.GetStream());
                StreamWriter w = new StreamWriter(c.GetStream()) { NewLine = "\r\n", AutoFlush = true };
                StringBuilder all = new StringBuilder();
                Func<string, string> cmd = line => {
                    w.WriteLine(line);
                    string l;
                    while (!(l = r.ReadLine()).StartsWith(line.Substring(0, 2)))
                        all.AppendLine(l);
                    return l;
                };
                r.ReadLine();
                Assert.StartsWith("a OK", cmd("a LOGIN " + user + " " + password));
                Thread.Sleep(pauseMillis);
                Assert.StartsWith("b OK", cmd("b SELECT INBOX"));
                Assert.StartsWith("c OK", cmd("c FETCH 1:* BODY[TEXT]"));
                cmd("d LOGOUT");
                return all.ToString();
            }
        }

        /// <summary>
        /// An FTP session through the relay idles, then lists, downloads and uploads; the file
        /// arrives whole each way and shows in the file transfers.
        /// </summary>
        [Fact]
        public void FtpSessionThroughTheProgramIdlesThenTransfersWholeFilesThatShowInFileTransfers()
        {
            using (Ftp ftp = new Ftp())
            using (FullMode p = new FullMode(ftp, TestEnv.FreePort(), TestEnv.FreePort()))
            {
                Assert.Equal(ftp.Data, p.Session(10000, ftp.Data));
                Assert.Equal(ftp.Data, File.ReadAllBytes(Path.Combine(ftp.Dir, "up-" + ftp.File)));
                Assert.True(ProtoEnv.WaitUntil(() => p.Page("/?tpl=filetransfer").Contains(" D netuser / " + ftp.File + " ")));
            }
        }

        /// <summary>
        /// Turned on at the deployment page, the upstream proxy carries the FTP relay (control and
        /// data) through dante's SOCKS4 and SOCKS5, microsocks' SOCKS5 with a password and
        /// tinyproxy's HTTP CONNECT; Test connection goes through it too. Turned off, relays go
        /// direct again.
        /// </summary>
        [Fact]
        public void RelaysAndTestConnectionGoThroughEachUpstreamProxyType()
        {
            string dir = TestEnv.NewFolder("upstream");
            int dante = TestEnv.FreePort(), socks5pw = TestEnv.FreePort(), http = TestEnv.FreePort(), noServer = TestEnv.FreePort();
            File.WriteAllText(Path.Combine(dir, "danted.conf"), "logoutput: " + dir + "/danted.log\ninternal: 127.0.0.1 port = " + dante
                + "\nexternal: 127.0.0.1\nclientmethod: none\nsocksmethod: none\nuser.unprivileged: nobody\n"
                + "client pass { from: 127.0.0.0/8 to: 0.0.0.0/0 }\nsocks pass { from: 127.0.0.0/8 to: 0.0.0.0/0 command: connect\n log: connect }\n");
            File.WriteAllText(Path.Combine(dir, "tinyproxy.conf"), "Port " + http + "\nListen 127.0.0.1\nTimeout 60\nLogFile \""
                + dir + "/tinyproxy.log\"\nLogLevel Connect\nAllow 127.0.0.1\n");
            Process[] proxies = {
                ProtoEnv.Run("danted", "-f " + dir + "/danted.conf -p " + dir + "/danted.pid"),
                ProtoEnv.Run("microsocks", "-i 127.0.0.1 -p " + socks5pw + " -u netuser -P netpw"),
                ProtoEnv.Run("tinyproxy", "-d -c " + dir + "/tinyproxy.conf") };
            TcpListener msnServer = new TcpListener(IPAddress.Loopback, 0);
            msnServer.Start();
            int msn = ((IPEndPoint)msnServer.LocalEndpoint).Port;
            try
            {
                using (Ftp ftp = new Ftp())
                using (FullMode p = new FullMode(ftp, msn, noServer))
                {
                    p.Page("/conflogstatus?status=true&feature=upstreamproxy&tpl=admin_deployment");
                    Assert.Contains("SOCKS Version 5", p.Page("/?tpl=admin_deployment"));
                    foreach (string conf in new[] { "socks4&port=" + dante, "socks5&port=" + dante,
                        "socks5&port=" + socks5pw + "&userid=netuser&password=netpw", "http&port=" + http })
                    {
                        p.Page("/adminproxyconf?server=127.0.0.1&type=" + conf);
                        Assert.Equal(ftp.Data, p.Download());
                        string results = p.Page("/?tpl=admin_deployment&testconn=all");
                        Assert.Contains("MSN Messenger : Available", results);
                        Assert.Contains("Yahoo Messenger : Failed", results);
                    }
                    string log = File.ReadAllText(dir + "/danted.log") + File.ReadAllText(dir + "/tinyproxy.log");
                    foreach (string target in new[] { ftp.Address + ".21\n", "127.0.0.1." + msn + "\n", "CONNECT " + ftp.Address + ":21 ", "CONNECT 127.0.0.1:" + msn + " " })
                        Assert.Contains(target, log);

                    // a wrong password: the SOCKS5 server refuses, so does the relay
                    p.Page("/adminproxyconf?server=127.0.0.1&type=socks5&port=" + socks5pw + "&userid=netuser&password=wrong");
                    Assert.Throws<IOException>(() => p.Download());
                    Assert.Contains("MSN Messenger : Failed", p.Page("/?tpl=admin_deployment&testconn=msn"));

                    p.Page("/conflogstatus?status=false&feature=upstreamproxy&tpl=admin_deployment");
                    Assert.Contains(": Direct Connection ", p.Page("/?tpl=admin_deployment"));
                    Assert.Equal(ftp.Data, p.Download());
                }
            }
            finally
            {
                msnServer.Stop();
                foreach (Process proxy in proxies)
                    ProtoEnv.End(proxy);
            }
        }

        /// <summary>One GET to the program's web UI: the reply's text, tags and spacing dropped.</summary>
        private static string web(int port, string path, string cookie, string header)
        {
            return Regex.Replace(Regex.Replace(TestEnv.Web(port, "GET " + path, cookie, null, header), "<[^>]*>|&nbsp;|&#160;", " "), "\\s+", " ");
        }

        /// <summary>pyftpdlib on port 21 of an address of its own, sharing one file to netuser.</summary>
        private class Ftp : IDisposable
        {
            public readonly string Address, Dir = TestEnv.NewFolder("ftp"), File = "data " + Guid.NewGuid().ToString("N") + ".bin";
            public readonly byte[] Data = new byte[300000];
            private Process m_server;

            public Ftp()
            {
                Random r = new Random();
                r.NextBytes(Data);
                Address = "127.0." + r.Next(1, 255) + "." + r.Next(2, 255);
                System.IO.File.WriteAllBytes(Path.Combine(Dir, File), Data);
                m_server = ProtoEnv.Run("/usr/bin/python3", "-m pyftpdlib -w -i " + Address + " -p 21 -d " + Dir + " -u netuser -P netpw");
                Assert.True(ProtoEnv.WaitUntil(() => { try { new TcpClient(Address, 21).Close(); return true; } catch (SocketException) { return false; } }));
            }

            public void Dispose()
            {
                ProtoEnv.End(m_server);
            }
        }

        /// <summary>
        /// The full mode with its FTP relay, the IM servers it names at 127.0.0.1 (MSN and Yahoo on
        /// the given ports; relays off), signed in as admin, the FTP server set on the FTP page.
        /// </summary>
        private class FullMode : IDisposable
        {
            private ProgramRun m_run;
            private Ftp m_ftp;
            private int m_http = TestEnv.FreePort(), m_port = TestEnv.FreePort();
            private string m_cookie;

            public FullMode(Ftp ftp, int msn, int yim)
            {
                m_ftp = ftp;
                m_run = new ProgramRun("", "<config><http-server><port>" + m_http + "</port></http-server>" + TestEnv.KDClientConfig()
                    + "<proxyd-socks4><port>" + TestEnv.FreePort() + "</port><enabled>false</enabled></proxyd-socks4>"
                    + "<proxy-aim><enabled>false</enabled><port>" + TestEnv.FreePort() + "</port><host>127.0.0.1</host></proxy-aim>"
                    + "<proxy-msn><enabled>false</enabled><port>" + msn + "</port><host>127.0.0.1</host></proxy-msn>"
                    + "<proxy-yim><enabled>false</enabled><port>" + yim + "</port><host>127.0.0.1</host></proxy-yim>"
                    + "<proxy-ftp><enabled>true</enabled><port>" + m_port + "</port></proxy-ftp></config>");
                m_cookie = TestEnv.Login(m_http);
                Page("/updateftpconfig?license=&ftp=" + ftp.Address);
            }

            public string Page(string path)
            {
                return web(m_http, path, m_cookie, null);
            }

            /// <summary>The file through the FTP relay, in passive mode.</summary>
            public byte[] Download()
            {
                return Session(0, null);
            }

            /// <summary>
            /// One session through the FTP relay, in passive mode: it signs in, idles pauseMillis,
            /// and with pauseMillis asks for a data port that it leaves unused, is refused a data
            /// connection to another host, and lists the folder first; then it downloads the file
            /// and uploads upload, when given, under another name.
            /// </summary>
            public byte[] Session(int pauseMillis, byte[] upload)
            {
                using (TcpClient control = new TcpClient("127.0.0.1", m_port))
                {
                    control.GetStream().ReadTimeout = 20000;
                    StreamReader r = new StreamReader(control.GetStream());
                    StreamWriter w = new StreamWriter(control.GetStream()) { NewLine = "\r\n", AutoFlush = true };
                    Func<string, string> reply = code => { string l = r.ReadLine(); if (l == null) throw new IOException("closed"); Assert.StartsWith(code, l); return l; };
                    Func<string, byte[], byte[]> transfer = (cmd, send) => {
                        w.WriteLine("PASV");
                        string[] hp = Regex.Match(reply("227"), "\\(([\\d,]+)\\)").Groups[1].Value.Split(',');
                        using (TcpClient data = new TcpClient(string.Join(".", hp, 0, 4), int.Parse(hp[4]) * 256 + int.Parse(hp[5])))
                        {
                            w.WriteLine(cmd);
                            MemoryStream got = new MemoryStream();
                            reply("1");
                            if (send != null)
                                data.GetStream().Write(send, 0, send.Length);
                            else
                                data.GetStream().CopyTo(got);
                            data.Close();
                            reply("226");
                            return got.ToArray();
                        }
                    };
                    reply("220");
                    foreach (string[] cmd in new[] { new[] { "USER netuser", "331" }, new[] { "PASS netpw", "230" }, new[] { "TYPE I", "200" } })
                    {
                        w.WriteLine(cmd[0]);
                        reply(cmd[1]);
                    }
                    Thread.Sleep(pauseMillis);
                    if (pauseMillis > 0)
                    {
                        w.WriteLine("PASV");
                        reply("227");
                        w.WriteLine("PORT 127,0,0,2,4,1");
                        reply("500");
                        Assert.Contains(m_ftp.File, Encoding.ASCII.GetString(transfer("LIST", null)));
                    }
                    byte[] file = transfer("RETR " + m_ftp.File, null);
                    if (upload != null)
                        transfer("STOR up-" + m_ftp.File, upload);
                    return file;
                }
            }

            public void Dispose()
            {
                m_run.Dispose();
            }
        }
    }
}
