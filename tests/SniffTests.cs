using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using dorsalin.agent;
using dorsalin.agent.msn;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.proxy;
using dorsalin.proxy.aim;
using dorsalin.proxy.core;
using dorsalin.proxy.kd;
using dorsalin.proxy.msn;
using dorsalin.proxy.sniff;
using MsnStandIn;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>
    /// Passive sniffing: captured IPv4/TCP segments of an MSN switchboard session go to the MSN
    /// packet factory, which archives the chat while the proxy switch is off.
    /// </summary>
    public class SniffTests
    {
        private static readonly LookupCapability Lookup = new LookupCapability();

        public SniffTests()
        {
            TestEnv.Init();
        }

        private static string Msg(string head, string text)
        {
            string body = "MIME-Version: 1.0\r\nContent-Type: text/plain; charset=UTF-8\r\n\r\n" + text;
            return head + " " + Encoding.UTF8.GetByteCount(body) + "\r\n" + body;
        }

        private static string Account(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
        }

        /// <summary>A switchboard session: alice signs in, calls bob, and each sends a message.</summary>
        private static (bool client, string text)[] Chat(string alice, string bob, string hello, string reply)
        {
            return new[] {
                (true, "USR 1 " + alice + " 1234.5678\r\n"), (false, "USR 1 OK " + alice + " Alice\r\n"),
                (true, "CAL 2 " + bob + "\r\n"), (false, "JOI " + bob + " Bob\r\n"),
                (true, Msg("MSG 3 N", hello)), (false, Msg("MSG " + bob + " Bob", reply)),
            };
        }

        /// <summary>The texts of every archived message between the two MSN accounts.</summary>
        private static string[] Archived(string a, string b)
        {
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try
            {
                return db.getConversations()
                    .Where(c => c.getProtocol() == "msn" && new[] { c.getFrom(), c.getTo() }.OrderBy(x => x).SequenceEqual(new[] { a, b }.OrderBy(x => x)))
                    .SelectMany(c => db.getMessages(c.getID())).Select(m => m.getSecure() + " " + m.getMessage()).OrderBy(m => m).ToArray();
            }
            finally
            {
                db.close();
            }
        }

        private static void WithProxyOff(Action a)
        {
            DBFeatureConfig proxy = Lookup.cProxyConf();
            bool was = proxy.isEnabled();
            proxy.setEnabled(false);
            try { a(); } finally { proxy.setEnabled(was); }
        }

        /// <summary>An IPv4 packet (header of 5 + options words) carrying one TCP segment.</summary>
        private static byte[] Packet(int sport, int dport, uint seq, string payload, int optionWords = 0)
        {
            byte[] data = Encoding.UTF8.GetBytes(payload);
            int iphl = 20 + 4 * optionWords;
            byte[] p = new byte[iphl + 20 + data.Length];
            p[0] = (byte)(0x40 | (5 + optionWords));
            p[2] = (byte)(p.Length >> 8); p[3] = (byte)p.Length;
            p[6] = 0x40;                // don't fragment
            p[8] = 64; p[9] = 6;        // ttl, TCP
            p[12] = p[16] = 127; p[15] = p[19] = 1;
            p[iphl] = (byte)(sport >> 8); p[iphl + 1] = (byte)sport;
            p[iphl + 2] = (byte)(dport >> 8); p[iphl + 3] = (byte)dport;
            for (int i = 0; i < 4; i++)
                p[iphl + 4 + i] = (byte)(seq >> (24 - 8 * i));
            p[iphl + 12] = 0x50; p[iphl + 13] = 0x18;     // PSH, ACK
            Array.Copy(data, 0, p, iphl + 20, data.Length);
            return p;
        }

        [Fact]
        public void CapturedSegmentsOfAnMsnChatAreDecodedAndArchivedOnce()
        {
            int server = TestEnv.MsnPort, client = TestEnv.FreePort();
            string alice = Account("snf-a-"), bob = Account("snf-b-");
            uint[] seq = { 1000, 7000 };
            List<byte[]> packets = new List<byte[]>();
            foreach (var line in Chat(alice, bob, "hello bob", "hi alice"))
            {
                int d = line.client ? 0 : 1;
                // alice's message comes in two segments, the second one twice (a retransmission);
                // bob's reply has an IP header option
                string[] parts = line.text.StartsWith("MSG 3") ? new[] { line.text.Substring(0, 30), line.text.Substring(30) } : new[] { line.text };
                foreach (string part in parts)
                {
                    packets.Add(line.client ? Packet(client, server, seq[d], part) : Packet(server, client, seq[d], part, line.text.StartsWith("MSG") ? 1 : 0));
                    seq[d] += (uint)part.Length;
                }
                if (parts.Length > 1)
                    packets.Add(packets[packets.Count - 1]);
            }

            WithProxyOff(() => {
                SnifferImpl sniffer = new SnifferImpl();
                foreach (byte[] p in packets)
                    sniffer.handlePacket(p, 0);
            });

            Assert.Equal(new[] { "False hello bob", "False hi alice" }, Archived(alice, bob));
        }

        [Fact]
        public void FlowToTheBOSServerOfASniffedAIMLoginBelongsToThatUserWhoIsAnnouncedToKD()
        {
            int bos = TestEnv.FreePort(), client = TestEnv.FreePort();
            string user = "snfaim" + Guid.NewGuid().ToString("N").Substring(0, 8);
            TcpListener kd = new TcpListener(IPAddress.Loopback, 0);
            kd.Start();
            try
            {
                ProtoEnv.PointKDClientAt(((IPEndPoint)kd.LocalEndpoint).Port);
                Lookup.cSniffFactory().setAIMSessionID(new dorsalin.util.SockAddress("127.0.0.1", bos), user);
                // the client's FLAP sign-on frame to the BOS server
                WithProxyOff(() => new SnifferImpl().handlePacket(
                    Packet(client, bos, 1, "\x2a\x01\x00\x01\x00\x04\x00\x00\x00\x01"), 0));

                Assert.True(kd.Pending(), "nothing was sent to KD");
                // SNIFFACCT: type 0x12, then protocol and userid, each after a length byte
                string expect = "\u0012\u0003aim" + (char)user.Length + user, got = "";
                using (TcpClient conn = kd.AcceptTcpClient())
                {
                    conn.ReceiveTimeout = 5000;
                    byte[] buf = new byte[4096];
                    for (int n; !got.Contains(expect) && (n = conn.GetStream().Read(buf, 0, buf.Length)) > 0; )
                        got += Encoding.GetEncoding("iso-8859-1").GetString(buf, 0, n);
                }
                Assert.Contains(expect, got);
            }
            finally
            {
                ProtoEnv.PointKDClientAt(TestEnv.FreePort());
                kd.Stop();
            }
        }

        [Fact]
        public void WithTheProxyOffAndLoopbackChosenOnTheDeploymentPageAnMsnChatIsArchived()
        {
            string alice = Account("snl-a-"), bob = Account("snl-b-");
            PassportServer passport = new PassportServer(IPAddress.Loopback).start(0);
            // MSN serves everything on one port; the stand-in's switchboard, where chats go, has its
            // own, which is the port of the program's (inactive) MSN relay
            MsnServer msn = new MsnServer(IPAddress.Loopback, alice, bob).start(0, TestEnv.MsnPort);
            string admin = UiServer.Admin();
            string idxName = Constants.SNIFFER_INTERFACE_IDX_NAME;
            string oldIdx = LookupCapability.cArchive().getProperty(idxName);
            List<IMAgent> agents = new List<IMAgent>();
            Func<string, IMAgent> login = account => {
                IMAgent a = IMAgentFactory.createAgent("msn");
                a.setCallback(new MsnAgentTests.Recorder(a));
                a.setUserID(account).setPassword("any").setLoginHost("127.0.0.1").setLoginPort(msn.Port);
                ((MSNAgent)a).setPassportHost("127.0.0.1").setPassportPort(passport.Port);
                agents.Add(a);
                return a.login();
            };
            Func<IMAgent, string, bool> got = (a, e) => ((MsnAgentTests.Recorder)a.getCallback()).Has(e);
            // a KD server that would take keys for the accounts seen, were they announced
            int kdPort = TestEnv.FreePort();
            ProgramRun kd = ProtoEnv.KDServer(kdPort);
            ProtoEnv.PointKDClientAt(kdPort);
            try
            {
                UiServer.Get("/conflogstatus?status=False&feature=proxy&tpl=admin_deployment", admin);
                string page = UiServer.Get("/?tpl=admin_deployment", admin).Body;
                Match lo = Regex.Match(page, "<option value=\"(\\d+)\"[^>]*>lo</option>");
                Assert.True(lo.Success, "the deployment page lists no loopback adapter:\n" + page);
                UiServer.Get("/setproperty?name=" + idxName + "&value=" + lo.Groups[1].Value + "&tpl=admin_deployment", admin);
                Thread.Sleep(4000);     // the sniffer looks at the switch and the adapter every 3 s

                IMAgent a = login(alice), b = login(bob);
                a.sendIMMsg(bob, "hello over loopback");
                Assert.True(got(b, "gotIM " + alice + " hello over loopback"));
                b.sendIMMsg(alice, "heard you");
                Assert.True(got(a, "gotIM " + bob + " heard you"));
                a.sendIMMsg(bob, "once more");
                Assert.True(got(b, "gotIM " + alice + " once more"));
                for (int i = 0; i < 100 && Archived(alice, bob).Distinct().Count() < 3; i++)
                    Thread.Sleep(100);
            }
            finally
            {
                foreach (IMAgent a in agents)
                    try { a.logout(); } catch (Exception) { }
                msn.stop();
                passport.stop();
                ProtoEnv.PointKDClientAt(TestEnv.FreePort());
                kd.Dispose();
                UiServer.Get("/conflogstatus?status=True&feature=proxy&tpl=admin_deployment", admin);
                LookupCapability.cArchive().setProperty(idxName, oldIdx);
            }
            // nothing was encrypted on the wire, so nothing is archived as secured
            Assert.Equal(new[] { "False heard you", "False hello over loopback", "False once more" }, Archived(alice, bob).Distinct());
        }
    }
}
