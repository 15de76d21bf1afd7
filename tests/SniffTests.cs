using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.proxy;
using dorsalin.proxy.core;
using dorsalin.proxy.msn;
using dorsalin.proxy.sniff;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>
    /// Passive sniffing: captured IPv4/TCP segments of an MSN switchboard session go to the MSN
    /// packet factory, which archives the chat while the proxy switch is off.
    /// </summary>
    public class SniffTests
    {
        private static readonly string[] Components = {
            "archive dorsalin.proxy.archive.DBMsgArchive", "log-config dorsalin.db.DBLogConfigImpl",
            "permission-config dorsalin.db.DBPermissionConfigImpl", "presence-config dorsalin.db.DBPresenceConfigImpl",
            "socialnetwork-config dorsalin.db.DBSocialNetworkConfigImpl", "contentpolicy-config dorsalin.db.DBContentPolicyConfigImpl",
            "contentblock-config dorsalin.db.DBContentBlockConfigImpl", "txtreplace-config dorsalin.db.DBTxtReplaceConfigImpl",
            "filetransfer-config dorsalin.db.DBFileTransferConfigImpl", "filetransferaudit-config dorsalin.db.DBFileTransferAuditingConfigImpl",
            "notifsender-config dorsalin.db.DBNotifSenderConfigImpl", "notifrecipient-config dorsalin.db.DBNotifRecipientConfigImpl",
            "security-config dorsalin.db.DBAlwaysSecureConfigImpl", "alwayscountmsgs-config dorsalin.db.DBAlwaysCountMsgsConfigImpl",
            "indexer-config dorsalin.db.DBIndexerConfigImpl", "proxy-config dorsalin.db.DBProxyConfigImpl",
            "sniff-config dorsalin.db.DBSniffConfigImpl", "msnallow-config dorsalin.db.DBMSNEnabledConfigImpl",
            "listenermgr dorsalin.proxy.core.Controller", "crypto-factory dorsalin.proxy.security.ProxyCryptoFactory",
            "sniff-factory dorsalin.proxy.sniff.SniffFactory",
        };

        private static readonly LookupCapability Lookup = new LookupCapability();

        public SniffTests()
        {
            TestEnv.Init();
            List<Startable> toStart = new List<Startable>();
            foreach (string entry in Components)
            {
                string[] nt = entry.Split(' ');
                if (ComponentRegistry.get(nt[0]) != null)
                    continue;
                object impl = Activator.CreateInstance(typeof(ComponentRegistry).Assembly.GetType(nt[1], true));
                ComponentRegistry.add(nt[0], impl);
                if (impl is Startable)
                    toStart.Add((Startable)impl);
            }
            // the archive reads the feature configurations, so it starts after them
            foreach (Startable s in toStart.OrderBy(s => s is dorsalin.proxy.archive.DBMsgArchive))
                s.start();
        }

        /// <summary>MSN's listener as the program registers it, on a port of its own (not listening).</summary>
        private static int RegisterMsnListener()
        {
            int port = TestEnv.FreePort();
            MSNListener l = new MSNListener();
            l.configure(ConfigurationImpl.load("<proxy-msn><port>" + port + "</port><secure>false</secure>"
                + "<enabled>false</enabled></proxy-msn>"));
            ComponentRegistry.add("proxy-msn", l);
            return port;
        }

        private static string Msg(string head, string text)
        {
            string body = "MIME-Version: 1.0\r\nContent-Type: text/plain; charset=UTF-8\r\n\r\n" + text;
            return head + " " + Encoding.UTF8.GetByteCount(body) + "\r\n" + body;
        }

        /// <summary>The texts of every archived message between the two MSN accounts.</summary>
        private static string[] Archived(string a, string b)
        {
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try
            {
                return db.getConversations()
                    .Where(c => c.getProtocol() == "msn" && new[] { c.getFrom(), c.getTo() }.OrderBy(x => x).SequenceEqual(new[] { a, b }.OrderBy(x => x)))
                    .SelectMany(c => db.getMessages(c.getID())).Select(m => m.getMessage()).OrderBy(m => m).ToArray();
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
        private static byte[] Packet(int sport, int dport, uint seq, string payload, int optionWords = 0, byte flags = 0x18)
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
            p[iphl + 12] = 0x50; p[iphl + 13] = flags;
            Array.Copy(data, 0, p, iphl + 20, data.Length);
            return p;
        }

        [Fact]
        public void CapturedSegmentsOfAnMsnChatAreDecodedAndArchivedOnce()
        {
            int server = RegisterMsnListener(), client = TestEnv.FreePort();
            string alice = "snf-a-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            string bob = "snf-b-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            string hello = Msg("MSG 3 N", "hello bob"), reply = Msg("MSG " + bob + " Bob", "hi alice");
            uint c = 1000, s = 7000;
            List<byte[]> packets = new List<byte[]>();
            Action<bool, string, int> seg = (fromClient, text, options) => {
                packets.Add(fromClient ? Packet(client, server, c, text, options) : Packet(server, client, s, text, options));
                if (fromClient) c += (uint)text.Length; else s += (uint)text.Length;
            };
            seg(true, "USR 1 " + alice + " 1234.5678\r\n", 0);
            seg(false, "USR 1 OK " + alice + " Alice\r\n", 0);
            seg(true, "CAL 2 " + bob + "\r\n", 0);
            seg(false, "JOI " + bob + " Bob\r\n", 0);
            // the message comes in two segments, and the second one twice (a retransmission)
            seg(true, hello.Substring(0, 30), 0);
            seg(true, hello.Substring(30), 0);
            packets.Add(packets[packets.Count - 1]);
            // the reply's IP header carries an option word
            seg(false, reply, 1);

            WithProxyOff(() => {
                SnifferImpl sniffer = new SnifferImpl();
                foreach (byte[] p in packets)
                    sniffer.handlePacket(p, 0);
            });

            Assert.Equal(new[] { "hello bob", "hi alice" }, Archived(alice, bob));
        }

        [Fact]
        public void WithTheProxyOffAndLoopbackChosenOnTheDeploymentPageAnMsnChatIsArchived()
        {
            int port = RegisterMsnListener();
            string alice = "snl-a-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            string bob = "snl-b-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            string admin = UiServer.Admin();
            if (ComponentRegistry.get("sniffer") == null)
                ComponentRegistry.add("sniffer", new SnifferImpl());
            ComponentRegistry.add("http:/admin_deployment", new dorsalin.httpd.ui.AdminDeploymentPage());
            ComponentRegistry.add("http:/setproperty", new dorsalin.httpd.ui.SetProperty());
            SnifferImpl sniffer = (SnifferImpl)ComponentRegistry.get("sniffer");
            string idxName = Constants.SNIFFER_INTERFACE_IDX_NAME;
            string oldIdx = LookupCapability.cArchive().getProperty(idxName);
            sniffer.start();
            try
            {
                UiServer.Get("/conflogstatus?status=False&feature=proxy&tpl=admin_deployment", admin);
                string page = UiServer.Get("/?tpl=admin_deployment", admin).Body;
                Match lo = Regex.Match(page, "<option value=\"(\\d+)\"[^>]*>lo</option>");
                Assert.True(lo.Success, "the deployment page lists no loopback adapter:\n" + page);
                UiServer.Get("/setproperty?name=" + idxName + "&value=" + lo.Groups[1].Value + "&tpl=admin_deployment", admin);
                Thread.Sleep(4000);     // the sniffer looks at the switch and the adapter every 3 s

                TcpListener listener = new TcpListener(IPAddress.Loopback, port);
                listener.Start();
                using (TcpClient cl = new TcpClient("127.0.0.1", port))
                using (TcpClient sv = listener.AcceptTcpClient())
                {
                    NetworkStream cs = cl.GetStream(), ss = sv.GetStream();
                    Action<NetworkStream, string> say = (st, text) => {
                        byte[] b = Encoding.UTF8.GetBytes(text);
                        st.Write(b, 0, b.Length);
                        Thread.Sleep(50);
                    };
                    say(cs, "USR 1 " + alice + " 1234.5678\r\n");
                    say(ss, "USR 1 OK " + alice + " Alice\r\n");
                    say(cs, "CAL 2 " + bob + "\r\n");
                    say(ss, "JOI " + bob + " Bob\r\n");
                    say(cs, Msg("MSG 3 N", "hello over loopback"));
                    say(ss, Msg("MSG " + bob + " Bob", "heard you"));
                }
                listener.Stop();
                for (int i = 0; i < 100 && Archived(alice, bob).Length < 2; i++)
                    Thread.Sleep(100);
            }
            finally
            {
                UiServer.Get("/conflogstatus?status=True&feature=proxy&tpl=admin_deployment", admin);
                sniffer.stop();
                LookupCapability.cArchive().setProperty(idxName, oldIdx);
            }
            Assert.Equal(new[] { "heard you", "hello over loopback" }, Archived(alice, bob));
        }
    }
}
