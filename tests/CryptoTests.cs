using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using dorsalin.framework;
using dorsalin.proxy.kd;
using dorsalin.proxy.pdu.secpdu;
using dorsalin.proxy.security;
using dorsalin.util;
using Xunit;
using Buffer = dorsalin.util.Buffer;

namespace SecureIM.Tests
{
    /// <summary>
    /// Message encryption between installations through the key-distribution server.
    /// </summary>
    public class CryptoTests
    {
        [Fact]
        public void LicenceMessageIsReadThroughThePduInterfaceAlsoWhenTheLicenceOutgrowsItsLengthByte()
        {
            foreach (string licence in new[] { new string('a', 40) + ":" + new string('0', 32), new string('b', 300) })
            {
                Buffer buf = Buffer.allocate().bigEndian();
                new LICENSE().setLicense(licence).setVersion("1.5.37.01.25").write(buf);
                PDU pdu = new SecPDULicense();
                pdu.read(buf.flip());
                Assert.Equal(licence, ((SecPDULicense)pdu).getLicense());
                Assert.Equal("1.5.37.01.25", ((SecPDULicense)pdu).getVersion());
            }
        }

        [Fact]
        public void KDServerRefusesConnectionsFromOneAddressBeyondMaxRequestsIp()
        {
            int port = TestEnv.FreePort(), http = TestEnv.FreePort();
            using (ProtoEnv.KDServer(port, http, "<kdsrv-ping><max-requests-ip>2</max-requests-ip></kdsrv-ping>"))
            {
                Func<string> stats = () => TestEnv.Web(http, "GET /kdsrv", null, null);
                TcpClient first = connectWithLicence(port, "1.5.91.01.25");
                TcpClient second = connectWithLicence(port, "1.5.92.01.25");
                Assert.True(ProtoEnv.WaitUntil(() => stats().Contains("1.5.91") && stats().Contains("1.5.92"), 10000));
                TcpClient third = new TcpClient("127.0.0.1", port);
                third.GetStream().ReadTimeout = 10000;
                Assert.Equal(0, third.GetStream().Read(new byte[1], 0, 1));
                Assert.Contains("Attack Throttle: 1<", stats());

                // a closed connection frees its place
                second.Close();
                Assert.True(ProtoEnv.WaitUntil(() => !stats().Contains("1.5.92"), 10000));
                TcpClient fourth = connectWithLicence(port, "1.5.93.01.25");
                Assert.True(ProtoEnv.WaitUntil(() => stats().Contains("1.5.93"), 10000));
                Assert.Contains("Attack Throttle: 1<", stats());
                first.Close();
                fourth.Close();
            }
        }

        private static TcpClient connectWithLicence(int port, string version)
        {
            TcpClient c = new TcpClient("127.0.0.1", port);
            Buffer buf = Buffer.allocate().bigEndian();
            new LICENSE().setLicense("test licence").setVersion(version).write(buf);
            byte[] b = buf.flip().getRemaining();
            c.GetStream().Write(b, 0, b.Length);
            return c;
        }

        /// <summary>
        /// Three programs as a user runs them: a KD server and two full proxies whose kd-client
        /// points at it. The messages go through the proxies' MSN relay: a test client logs in
        /// through each proxy to a small MSN server of the test (on [::1], as a proxy connects
        /// upstream to the port it listens on), which passes alice's message on to bob.
        /// </summary>
        [Fact]
        public void MessageBetweenTwoProxiesIsEncryptedThroughKDAndArchivedSecuredOnBothSides()
        {
            int kdPort = TestEnv.FreePort(), kdHttp = TestEnv.FreePort();
            using (ProgramRun kd = new ProgramRun("kdsrv", "<config><http-server><port>" + kdHttp + "</port></http-server>"
                + "<kdserver><port>" + kdPort + "</port><secure>false</secure></kdserver><kdserver-peermgr><host>127.0.0.1</host>"
                + "<port>" + kdPort + "</port><secure>false</secure></kdserver-peermgr></config>"))
            using (Proxy a = new Proxy(kdPort), b = new Proxy(kdPort))
            {
                Msn alice = a.login("alice@a.test");
                Msn bob = b.login("bob@b.test");
                Assert.True(ProtoEnv.WaitUntil(() => TestEnv.Web(kdHttp, "GET /kdsrv", null, null).Contains("msn:bob@b.test->"), 10000));
                Assert.Contains("msn:alice@a.test->", TestEnv.Web(kdHttp, "GET /kdsrv", null, null));

                alice.server.send("JOI bob@b.test Bob\r\n");
                alice.client.expect("JOI bob@b.test");
                alice.client.send(Msn.msg("MSG 2 N", "hello bob"));
                string wire = alice.server.expectMsg();
                Assert.Contains(CryptoConstants.ENCMSG_PREFIX + CryptoConstants.ENCMSG_TAG, wire);
                Assert.DoesNotContain("hello bob", wire);
                string payload = wire.Substring(wire.IndexOf("\r\n") + 2);
                bob.server.send("MSG alice@a.test Alice " + payload.Length + "\r\n" + payload);
                Assert.Contains("hello bob", bob.client.expectMsg());

                // nobody announced carol: the text passes in clear
                Msn alice2 = a.connect("USR 1 alice@a.test 1234.5678\r\n");
                alice2.server.send("JOI carol@c.test Carol\r\n");
                alice2.client.expect("JOI carol@c.test");
                alice2.client.send(Msn.msg("MSG 2 N", "hi carol"));
                Assert.Contains("hi carol", alice2.server.expectMsg());

                Assert.Contains("alice@a.test bob@b.test 1 1 ", a.archive());
                Assert.Contains("alice@a.test carol@c.test 1 0 ", a.archive());
                Assert.Contains("alice@a.test bob@b.test 1 1 ", b.archive());
            }
        }

        /// <summary>A full-mode proxy whose MSN relay goes to the test's server on [::1].</summary>
        private class Proxy : IDisposable
        {
            private ProgramRun m_run;
            private int m_http = TestEnv.FreePort(), m_msn = TestEnv.FreePort();
            private TcpListener m_server;
            private System.Collections.Generic.List<TcpClient> m_conns = new System.Collections.Generic.List<TcpClient>();

            public Proxy(int kdPort)
            {
                m_server = new TcpListener(IPAddress.IPv6Loopback, m_msn);
                m_server.Start();
                m_run = new ProgramRun("", "<config><http-server><port>" + m_http + "</port></http-server>"
                    + "<proxyd-socks4><enabled>false</enabled></proxyd-socks4>"
                    + "<proxy-msn><port>" + m_msn + "</port><host>::1</host></proxy-msn>"
                    + "<proxy-aim><enabled>false</enabled></proxy-aim><proxy-yim><enabled>false</enabled></proxy-yim>"
                    + "<kd-client><primary-host>127.0.0.1</primary-host><primary-port>" + kdPort + "</primary-port>"
                    + "<secondary-host>127.0.0.1</secondary-host><secondary-port>" + kdPort + "</secondary-port>"
                    + "<secure>false</secure></kd-client></config>");
            }

            /// <summary>A client connection through the proxy and its upstream end at the test's server.</summary>
            public Msn connect(string first)
            {
                Msn m = new Msn();
                m_conns.Add(new TcpClient("127.0.0.1", m_msn));
                m.client = new Line(m_conns[m_conns.Count - 1]);
                m.client.send(first);
                m_conns.Add(m_server.AcceptTcpClient());
                m.server = new Line(m_conns[m_conns.Count - 1]);
                m.server.expect(first);
                return m;
            }

            /// <summary>The notification-server login that announces the account.</summary>
            public Msn login(string user)
            {
                Msn m = connect("USR 1 TWN I " + user + "\r\n");
                m.server.send("USR 1 OK " + user + " 1 0\r\n");
                m.client.expect("USR 1 OK");
                return m;
            }

            /// <summary>The conversation list of the web UI, its tags dropped.</summary>
            public string archive()
            {
                string archive = TestEnv.Web(m_http, "GET /?tpl=archive", TestEnv.Login(m_http), null);
                return Regex.Replace(Regex.Replace(archive, "<[^>]*>", " "), "\\s+", " ");
            }

            /// <summary>The users sign out (their connections close), then the program stops.</summary>
            public void Dispose()
            {
                foreach (TcpClient c in m_conns)
                    c.Close();
                m_run.Dispose();
                m_server.Stop();
            }
        }

        private class Msn
        {
            public Line client, server;

            public static string msg(string command, string body)
            {
                string payload = "MIME-Version: 1.0\r\nContent-Type: text/plain; charset=UTF-8\r\n\r\n" + body;
                return command + " " + payload.Length + "\r\n" + payload;
            }
        }

        private class Line
        {
            private NetworkStream m_s;
            private string m_got = "";

            public Line(TcpClient c)
            {
                m_s = c.GetStream();
                m_s.ReadTimeout = 20000;
            }

            public void send(string text)
            {
                byte[] b = Encoding.UTF8.GetBytes(text);
                m_s.Write(b, 0, b.Length);
            }

            /// <summary>Reads until text came; returns what came and forgets it.</summary>
            public string expect(string text)
            {
                while (!m_got.Contains(text))
                    read();
                string r = m_got;
                m_got = "";
                return r;
            }

            /// <summary>One MSG command with its payload.</summary>
            public string expectMsg()
            {
                while (!m_got.Contains("\r\n"))
                    read();
                int end = m_got.IndexOf("\r\n") + 2;
                while (m_got.Length < end + int.Parse(m_got.Substring(0, end - 2).Split(' ')[3]))
                    read();
                return expect("");
            }

            private void read()
            {
                byte[] buf = new byte[8192];
                int n = m_s.Read(buf, 0, buf.Length);
                Assert.True(n > 0, "closed after: " + m_got);
                m_got += Encoding.ASCII.GetString(buf, 0, n);
            }
        }
    }
}
