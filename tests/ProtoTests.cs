using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.proxy.core;
using dorsalin.proxy.kd;
using dorsalin.proxy.pdu.yimpdu;
using dorsalin.proxy.pop3;
using dorsalin.proxy.security;
using dorsalin.proxy.smtp;
using dorsalin.proxy.yim;
using dorsalin.proxyd.socks4;
using dorsalin.util;
using StandIn.Yim;
using Xunit;
using Buffer = dorsalin.util.Buffer;

namespace SecureIM.Tests
{
    /// <summary>The proxies in this process, on the full mode that TestEnv runs.</summary>
    public static class ProtoEnv
    {
        static ProtoEnv()
        {
            TestEnv.Init();
        }

        public static void Init()
        {
        }

        /// <summary>A KD server (mode kdsrv) without TLS on the given port, with more settings.</summary>
        public static ProgramRun KDServer(int port, int http = 0, string settings = "")
        {
            return new ProgramRun("kdsrv", "<config><http-server><port>" + (http > 0 ? http : TestEnv.FreePort()) + "</port></http-server>"
                + "<kdserver><port>" + port + "</port><secure>false</secure></kdserver><kdserver-peermgr><host>127.0.0.1</host>"
                + "<port>" + TestEnv.FreePort() + "</port><secure>false</secure><enabled>false</enabled></kdserver-peermgr>" + settings + "</config>");
        }

        /// <summary>The KD client of the full mode in this process, to a port on loopback.</summary>
        public static void PointKDClientAt(int port)
        {
            KDClientImpl kd = (KDClientImpl)ComponentRegistry.get("kd-client");
            kd.closeConnection();
            kd.configure("127.0.0.1", port, 1, 10, false);
        }

        /// <summary>A proxy listener on a free port relaying to the given upstream.</summary>
        public static T Listen<T>(T listener, int upstreamPort) where T : ListenerImpl
        {
            listener.configure(ConfigurationImpl.load("<l><port>0</port><enabled>true</enabled><host>127.0.0.1</host></l>"));
            listener.setRemoteHost("127.0.0.1", upstreamPort);
            listener.start();
            return listener;
        }

        /// <summary>The archived messages of a conversation, as "sender secure text".</summary>
        public static string[] Messages(string protocol, string a, string b)
        {
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try
            {
                foreach (DBConversation c in db.getConversations())
                    if (c.getProtocol() == protocol && (c.getFrom() + "," + c.getTo() == a + "," + b || c.getFrom() + "," + c.getTo() == b + "," + a))
                        return Array.ConvertAll(db.getMessages(c.getID()), m => m.getSender() + " " + m.getSecure() + " " + m.getMessage());
                return new string[0];
            }
            finally
            {
                db.close();
            }
        }

        public static bool WaitUntil(Func<bool> cond, int millis = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(millis);
            while (!cond() && DateTime.Now < end)
                Thread.Sleep(50);
            return cond();
        }

        public static Process Run(string file, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            Process p = Process.Start(psi);
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            return p;
        }

        /// <summary>Ends a server started by Run with SIGTERM, so it can end its own children.</summary>
        public static void End(Process p)
        {
            if (p == null || p.HasExited)
                return;
            Process.Start("kill", p.Id.ToString()).WaitForExit();
            if (!p.WaitForExit(10000))
                p.Kill();
        }
    }

    /// <summary>
    /// Debian's aiosmtpd delivering to a Maildir and dovecot reading it out by POP3 to one
    /// account (password "pw"), and by IMAP too when an IMAP port is given, all on the given
    /// address.
    /// </summary>
    public class MailServers : IDisposable
    {
        public readonly string Maildir;
        private Process m_smtpd, m_pop3d;

        public MailServers(string address, int smtpPort, int pop3Port, string user, int imapPort = 0)
        {
            string dir = TestEnv.NewFolder("mail");
            Maildir = Path.Combine(dir, "Maildir");
            foreach (string d in new[] { "tmp", "new", "cur" })
                Directory.CreateDirectory(Path.Combine(Maildir, d));
            ProtoEnv.Run("chmod", "-R 777 " + dir).WaitForExit();
            File.WriteAllText(Path.Combine(dir, "passwd"), user + ":{PLAIN}pw\n");
            File.WriteAllText(Path.Combine(dir, "dovecot.conf"), string.Join("\n",
                "protocols = pop3" + (imapPort > 0 ? " imap" : ""), "listen = " + address, "base_dir = " + dir + "/run", "state_dir = " + dir + "/state",
                "log_path = " + dir + "/dovecot.log", "ssl = no", "disable_plaintext_auth = no",
                "default_login_user = dovenull", "default_internal_user = dovecot", "first_valid_uid = 1",
                "passdb {", "driver = passwd-file", "args = scheme=PLAIN " + dir + "/passwd", "}",
                "userdb {", "driver = static", "args = uid=dovecot gid=dovecot home=" + dir, "}",
                "mail_location = maildir:" + Maildir, "service pop3-login {", "inet_listener pop3 {", "port = " + pop3Port, "}", "}",
                "service imap-login {", "inet_listener imap {", "port = " + imapPort, "}", "}", ""));
            m_smtpd = ProtoEnv.Run("/usr/bin/python3", "-m aiosmtpd -n -l " + address + ":" + smtpPort + " -c aiosmtpd.handlers.Mailbox " + Maildir);
            m_pop3d = ProtoEnv.Run("dovecot", "-F -c " + dir + "/dovecot.conf");
        }

        public void Dispose()
        {
            ProtoEnv.End(m_smtpd);
            ProtoEnv.End(m_pop3d);
        }
    }

    /// <summary>
    /// A Yahoo Messenger client that builds and reads its packets with the program's own
    /// yimpdu classes.
    /// </summary>
    public class YimClient : IDisposable
    {
        private TcpClient m_tcp;
        private NetworkStream m_stream;
        public string Id;

        public YimClient(int port)
        {
            m_tcp = new TcpClient("127.0.0.1", port);
            m_stream = m_tcp.GetStream();
            m_stream.ReadTimeout = 20000;
        }

        public YimClient(TcpClient connected)
        {
            m_tcp = connected;
            m_stream = m_tcp.GetStream();
            m_stream.ReadTimeout = 20000;
        }

        public void Send(int service, params string[] kv)
        {
            Packet p = new Packet().setVersion(0x1000).setServiceType((short)service);
            int len = 0;
            for (int i = 0; i < kv.Length; i += 2)
            {
                p.addKeyValue(new KeyValue().setKey(kv[i]).setValue(kv[i + 1]));
                len += Encoding.UTF8.GetByteCount(kv[i]) + Encoding.UTF8.GetByteCount(kv[i + 1]) + 4;
            }
            p.setDataLength((short)len);
            Buffer buf = Buffer.allocate(20 + len);
            p.write(buf);
            m_stream.Write(buf.flip().getRemaining(), 0, 20 + len);
        }

        public Packet Read()
        {
            byte[] head = read(20);
            byte[] body = read((head[8] << 8) | head[9]);
            byte[] all = new byte[head.Length + body.Length];
            head.CopyTo(all, 0);
            body.CopyTo(all, head.Length);
            return (Packet)new Packet().read(Buffer.wrap(all));
        }

        /// <summary>Reads packets until one of the service comes.</summary>
        public Packet Expect(int service)
        {
            Packet p;
            while ((p = Read()).getServiceType() != service) { }
            return p;
        }

        public static string Get(Packet p, string key)
        {
            for (int i = 0; i < p.getKeyValueCount(); i++)
                if (p.getKeyValue(i).getKey() == key)
                    return p.getKeyValue(i).getValue();
            return null;
        }

        public void Login(string id)
        {
            Id = id;
            Send(YIMServer.AUTH, "1", id);
            Expect(YIMServer.AUTH);
            Send(YIMServer.AUTHRESP, "0", id, "6", "response", "1", id);
            Expect(YIMServer.LOGON);
        }

        private byte[] read(int n)
        {
            byte[] b = new byte[n];
            for (int got = 0; got < n; )
            {
                int r = m_stream.Read(b, got, n - got);
                if (r <= 0) throw new IOException("closed");
                got += r;
            }
            return b;
        }

        public void Dispose()
        {
            m_tcp.Close();
        }
    }

    public class ProtoTests
    {
        public ProtoTests()
        {
            ProtoEnv.Init();
        }

        [Fact]
        public void YahooChatThroughProxyIsArchivedWithoutHtmlAndPresenceIsReported()
        {
            YIMServer server = new YIMServer("127.0.0.1", 0);
            YIMListener proxy = ProtoEnv.Listen(new YIMListener(), server.Endpoint.Port);
            DBFeatureConfig presenceConf = UiServer.Feature("presence");
            bool presenceWas = presenceConf.isEnabled();
            presenceConf.setEnabled(true);
            try
            {
                using (YimClient a = new YimClient(proxy.getLocalPort()))
                using (YimClient b = new YimClient(proxy.getLocalPort()))
                {
                    a.Login("protoyima");
                    b.Login("protoyimb");
                    a.Send(YIMServer.MESSAGE, "1", "protoyima", "5", "protoyimb", "14", "<b>hello</b> b", "97", "1");
                    Packet got = b.Expect(YIMServer.MESSAGE);
                    Assert.Equal("protoyima", YimClient.Get(got, "4"));
                    // The first message of the conversation carries the notice that it is logged.
                    Assert.EndsWith("<b>hello</b> b", YimClient.Get(got, "14"));
                    Assert.True(ProtoEnv.WaitUntil(() => ProtoEnv.Messages("yim", "protoyima", "protoyimb").Length > 0));
                    Assert.Equal("protoyima False hello b", ProtoEnv.Messages("yim", "protoyima", "protoyimb")[0]);

                    // a saw b come online (logon announcement), then go away with a status.
                    b.Send(YIMServer.ISAWAY, "10", "2");
                    Assert.True(ProtoEnv.WaitUntil(() => presence("protoyima", "protoyimb") == "Online;Busy;"));
                }
            }
            finally
            {
                presenceConf.setEnabled(presenceWas);
                proxy.stop();
                server.Stop();
            }
        }

        /// <summary>
        /// The factory takes whole packets only: a packet and a half give the first one rebuilt and
        /// ask for more bytes for the rest, as ProxyFlow expects.
        /// </summary>
        [Fact]
        public void YahooFactoryReadsWholePacketsAndWaitsForTheRest()
        {
            Crypto crypto = ((ProxyCryptoFactory)ComponentRegistry.get("crypto-factory")).get();
            YIMPacketFactory f = new YIMPacketFactory(null, crypto);
            Packet p = new Packet().setServiceType((short)YIMServer.MESSAGE)
                .addKeyValue(new KeyValue().setKey("5").setValue("x")).addKeyValue(new KeyValue().setKey("14").setValue("hi"));
            Buffer one = Buffer.allocate(1024);
            p.setDataLength(14).write(one);
            int n = one.position();
            byte[] wire = new byte[n + n / 2];
            Array.Copy(one.getBytes(0, n), wire, n);
            Array.Copy(one.getBytes(0, n / 2), 0, wire, n, n / 2);

            Buffer input = Buffer.wrap(wire);
            Packet first = (Packet)f.createProtocolPacket(input, true, new Ref(), new BoolRef(true));
            Assert.Equal(n, input.position());
            Assert.Equal("hi", first.getKeyValue(1).getValue());
            Assert.Equal(14, first.getDataLength());
            Assert.Throws<BufferUnderflowException>(() => f.createProtocolPacket(input, true, new Ref(), new BoolRef(true)));
        }

        /// <summary>
        /// Alice's mail through proxy-smtp to Bob, whose account this proxy announced to the KD
        /// server (/updatemailconfig), reaches the SMTP server (Debian's aiosmtpd) encrypted and is
        /// read back in clear from the POP3 server (Debian's dovecot) through proxy-pop3; mail to
        /// an account nobody announced passes in clear. The archive lists each as sent and
        /// received.
        /// </summary>
        [Fact]
        public void MailToAnnouncedRecipientTravelsEncryptedAndReadsBackInClear()
        {
            int smtpPort = TestEnv.FreePort(), pop3Port = TestEnv.FreePort(), kdPort = TestEnv.FreePort();
            MailServers servers = new MailServers("127.0.0.1", smtpPort, pop3Port, "protobob@example.org");
            string maildir = servers.Maildir;
            ProgramRun kd = ProtoEnv.KDServer(kdPort);
            ProtoEnv.PointKDClientAt(kdPort);
            SMTPListener smtp = (SMTPListener)ComponentRegistry.get("proxy-smtp");
            POP3Listener pop3 = (POP3Listener)ComponentRegistry.get("proxy-pop3");
            try
            {
                UiServer.Post("/updatemailconfig", UiServer.Admin(), "smtp", "127.0.0.1", "pop3", "127.0.0.1", "email", "protobob@example.org");
                Assert.Equal("protobob@example.org", ComponentRegistry.getRegisteredEmail());
                // The form points the relays at the standard ports of those hosts.
                smtp.setRemoteHost("127.0.0.1", smtpPort);
                pop3.setRemoteHost("127.0.0.1", pop3Port);

                string tag = Guid.NewGuid().ToString("N");
                sendMail(smtp.getLocalPort(), "protobob@example.org", "secret " + tag);
                sendMail(smtp.getLocalPort(), "protocarol@example.org", "open " + tag);
                string stored = "";
                Assert.True(ProtoEnv.WaitUntil(() => (stored = string.Join("\n", Array.ConvertAll(
                    Directory.GetFiles(Path.Combine(maildir, "new")), File.ReadAllText))).Contains("open " + tag)));
                Assert.Contains("X-MailAegis-Sym: 1", stored);
                Assert.DoesNotContain("body of secret", stored);
                Assert.Contains("body of open " + tag, stored);

                string read = pop3Retrieve(pop3.getLocalPort(), "protobob@example.org", "pw");
                Assert.Contains("body of secret " + tag + Environment.NewLine + "..dot line", read);
                Assert.Contains("body of open " + tag, read);
                Assert.DoesNotContain(Helper.toHex("protobob@example.org:"), read);

                Assert.True(ProtoEnv.WaitUntil(() => mails(tag).Length == 4));
                Assert.Equal(new[] {
                    "in protoalice@example.org>protobob@example.org secure=False open " + tag,
                    "in protoalice@example.org>protobob@example.org secure=True secret " + tag,
                    "out protoalice@example.org>protobob@example.org secure=True secret " + tag,
                    "out protoalice@example.org>protocarol@example.org secure=False open " + tag }, mails(tag));
            }
            finally
            {
                ProtoEnv.PointKDClientAt(TestEnv.FreePort());
                kd.Dispose();
                servers.Dispose();
            }
        }

        /// <summary>
        /// A SOCKS4 CONNECT to the Yahoo proxy's port runs through the Yahoo factory (the chat is
        /// archived); a port the lists forbid and a request that is no SOCKS4 CONNECT are refused;
        /// a connection handed over by a factory serves the client's CONNECT to its destination.
        /// </summary>
        [Fact]
        public void Socks4RelaysImPortsThroughTheirFactoryAndRefusesBannedPortsAndBadRequests()
        {
            // at the port of the program's Yahoo relay, which is off
            YIMServer server = new YIMServer("127.0.0.1", TestEnv.YimPort);
            int imPort = TestEnv.YimPort;
            dorsalin.proxy.archive.MsgArchive ar = LookupCapability.cArchive();
            string allowedWas = ar.getProperty(Constants.ALLOWED_PROXYD_PORTS_NAME), bannedWas = ar.getProperty(Constants.BANNED_PROXYD_PORTS_NAME);
            DBFeatureConfig whitelist = (DBFeatureConfig)ComponentRegistry.get("proxyd-ports-whitelist");
            bool whitelistWas = whitelist.isEnabled();
            Socks4Listener socks = (Socks4Listener)ComponentRegistry.get("proxyd-socks4");
            TcpListener target = new TcpListener(IPAddress.Loopback, 0);
            target.Start();
            int otherPort = ((IPEndPoint)target.LocalEndpoint).Port;
            try
            {
                ar.setProperty(Constants.ALLOWED_PROXYD_PORTS_NAME, "5190, " + imPort);
                ar.setProperty(Constants.BANNED_PROXYD_PORTS_NAME, "" + otherPort);
                whitelist.setEnabled(false);
                Assert.True(socks.isPortAllowed(imPort));
                Assert.False(socks.isPortAllowed(otherPort));
                whitelist.setEnabled(true);
                Assert.True(socks.isPortAllowed(imPort));
                Assert.False(socks.isPortAllowed(1863));

                using (YimClient a = new YimClient(socks4(socks.getLocalPort(), imPort, 0x5A)))
                using (YimClient b = new YimClient(socks4(socks.getLocalPort(), imPort, 0x5A)))
                {
                    a.Login("protosocksa");
                    b.Login("protosocksb");
                    a.Send(YIMServer.MESSAGE, "1", "protosocksa", "5", "protosocksb", "14", "via socks");
                    Assert.EndsWith("via socks", YimClient.Get(b.Expect(YIMServer.MESSAGE), "14"));
                    Assert.True(ProtoEnv.WaitUntil(() => ProtoEnv.Messages("yim", "protosocksa", "protosocksb").Length > 0));
                    Assert.Equal("protosocksa False via socks", ProtoEnv.Messages("yim", "protosocksa", "protosocksb")[0]);
                }

                socks4(socks.getLocalPort(), otherPort, 0x5B).Close();
                using (TcpClient bad = new TcpClient("127.0.0.1", socks.getLocalPort()))
                {
                    bad.GetStream().Write(new byte[] { 5, 1, 0 }, 0, 3);
                    byte[] r = new byte[8];
                    bad.GetStream().ReadTimeout = 20000;
                    Assert.Equal(8, bad.GetStream().Read(r, 0, 8));
                    Assert.Equal(0x5B, r[1]);
                }

                // A redirect opened ahead by a factory: the banned port is reached through it.
                Connection pre = new Connection(Helper.newSocket("127.0.0.1", otherPort, null, true), "outgoing", false);
                Socket peer = target.AcceptSocket();
                socks.addConnection("127.0.0.1", "127.0.0.1", otherPort, pre, null);
                using (TcpClient c = socks4(socks.getLocalPort(), otherPort, 0x5A))
                {
                    c.GetStream().Write(Encoding.ASCII.GetBytes("ping"), 0, 4);
                    byte[] got = new byte[4];
                    peer.ReceiveTimeout = 20000;
                    Assert.Equal(4, peer.Receive(got));
                    Assert.Equal("ping", Encoding.ASCII.GetString(got));
                }
                peer.Close();
            }
            finally
            {
                ar.setProperty(Constants.ALLOWED_PROXYD_PORTS_NAME, allowedWas);
                ar.setProperty(Constants.BANNED_PROXYD_PORTS_NAME, bannedWas);
                whitelist.setEnabled(whitelistWas);
                target.Stop();
                server.Stop();
            }
        }

        /// <summary>Sends a SOCKS4 CONNECT to 127.0.0.1:port and checks the reply code.</summary>
        private static TcpClient socks4(int socksPort, int port, int expected)
        {
            TcpClient c = new TcpClient("127.0.0.1", socksPort);
            c.GetStream().Write(new byte[] { 4, 1, (byte)(port >> 8), (byte)port, 127, 0, 0, 1, 0 }, 0, 9);
            byte[] r = new byte[8];
            c.GetStream().ReadTimeout = 20000;
            for (int got = 0; got < 8; )
                got += c.GetStream().Read(r, got, 8 - got);
            Assert.Equal(0, r[0]);
            Assert.Equal(expected, r[1]);
            return c;
        }

        /// <summary>A mail of some 70 KB through SMTP at port; the session idles pauseMillis after its greeting.</summary>
        internal static void sendMail(int port, string to, string subject, int pauseMillis = 0, string from = "Alice <protoalice@example.org>")
        {
            using (TcpClient c = new TcpClient("127.0.0.1", port))
            {
                StreamReader r = new StreamReader(c.GetStream());
                StreamWriter w = new StreamWriter(c.GetStream()) { NewLine = "\r\n", AutoFlush = true };
                Func<string, string> reply = code => { string l; while ((l = r.ReadLine()).Length > 3 && l[3] == '-') { } Assert.StartsWith(code, l); return l; };
                reply("220");
                Thread.Sleep(pauseMillis);
                foreach (string[] cmd in new[] { new[] { "EHLO test", "250" }, new[] { "MAIL FROM:<ProtoAlice@example.org>", "250" },
                    new[] { "RCPT TO:<" + to + ">", "250" }, new[] { "DATA", "354" } })
                {
                    w.WriteLine(cmd[0]);
                    reply(cmd[1]);
                }
                w.WriteLine("From: " + from + "\r\nTo: " + to + "\r\nSubject: " + subject + "\r\n\r\nbody of " + subject + "\r\n..dot line\r\n"
                    + string.Concat(System.Linq.Enumerable.Repeat(new string('x', 70) + "\r\n", 1000)) + ".");
                reply("250");
                w.WriteLine("QUIT");
                reply("221");
            }
        }

        internal static string pop3Retrieve(int port, string user, string password)
        {
            using (TcpClient c = new TcpClient("127.0.0.1", port))
            {
                StreamReader r = new StreamReader(c.GetStream());
                StreamWriter w = new StreamWriter(c.GetStream()) { NewLine = "\r\n", AutoFlush = true };
                StringBuilder all = new StringBuilder();
                r.ReadLine();
                w.WriteLine("USER " + user);
                r.ReadLine();
                w.WriteLine("PASS " + password);
                Assert.StartsWith("+OK", r.ReadLine());
                w.WriteLine("STAT");
                int count = int.Parse(r.ReadLine().Split(' ')[1]);
                for (int i = 1; i <= count; i++)
                {
                    w.WriteLine("RETR " + i);
                    string l;
                    while ((l = r.ReadLine()) != ".")
                        all.AppendLine(l);
                }
                w.WriteLine("QUIT");
                r.ReadLine();
                return all.ToString();
            }
        }

        /// <summary>The archived mail whose subject ends with the tag, sorted.</summary>
        private static string[] mails(string tag)
        {
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try
            {
                ArrayList list = new ArrayList();
                foreach (DBMailMessage m in db.getMailMessages())
                    if (m.getSubject() != null && m.getSubject().EndsWith(tag))
                        list.Add((m.getOutgoing() ? "out " : "in ") + m.getFrom() + ">" + m.getTo() + " secure=" + m.getSecure() + " " + m.getSubject());
                string[] all = (string[])list.ToArray(typeof(string));
                Array.Sort(all, StringComparer.Ordinal);
                return all;
            }
            finally
            {
                db.close();
            }
        }

        private static string presence(string who, string buddy)
        {
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try
            {
                StringBuilder all = new StringBuilder();
                foreach (DBPresence p in db.getPresences())
                    if (p.getProtocol() == "yim" && p.getBuddy() == buddy)
                        foreach (DBPresenceStatus s in db.getPresenceStatuss(p.getID()))
                            all.Append(s.getStatus()).Append(';');
                return all.ToString();
            }
            finally
            {
                db.close();
            }
        }
    }
}
