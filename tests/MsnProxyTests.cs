using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using dorsalin.agent;
using dorsalin.agent.msn;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.net;
using MsnStandIn;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>
    /// MSN through the running program's MSN proxy, against the MSN stand-in (stubs/msn) on [::1]
    /// at the proxy's own port; the clients are the program's MSN agent library, signing in at
    /// 127.0.0.1 (the proxy) and at the stand-in's Passport directly.
    /// </summary>
    public class MsnProxyTests : IDisposable
    {
        private readonly string m_id = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string m_alice, m_bob;
        private readonly int m_port = TestEnv.FreePort(), m_http = TestEnv.FreePort();
        private readonly PassportServer m_passport;
        private readonly MsnServer m_msn;
        private readonly ProgramRun m_run;
        private readonly string m_cookie;
        private readonly List<IMAgent> m_agents = new List<IMAgent>();

        public MsnProxyTests()
        {
            TestEnv.Init();
            m_alice = "alice" + m_id + "@example.com";
            m_bob = "bob" + m_id + "@example.com";
            m_passport = new PassportServer(IPAddress.Loopback).start(0);
            m_msn = new MsnServer(IPAddress.IPv6Loopback, m_alice, m_bob).start(m_port);
            m_run = new ProgramRun("", AimTests.config("msn", m_port, m_http));
            m_cookie = TestEnv.Login(m_http);
        }

        public void Dispose()
        {
            foreach (IMAgent a in m_agents)
                try { a.logout(); } catch (Exception) { }
            m_run.Dispose();
            m_msn.stop();
            m_passport.stop();
        }

        [Fact]
        public void ChatIsRelayedBothWaysArchivedAndPresenceShown()
        {
            // the dispatch server's referral: the notification server through the proxy, and the
            // proxy at its own port as the server it came from
            string[] xfr;
            using (TcpClient c = new TcpClient("127.0.0.1", m_port))
                xfr = say(c, "USR 1 TWN I " + m_alice).Split(' ');
            Assert.Equal("127.0.0.1:" + m_port, xfr[5]);
            using (TcpClient c = new TcpClient("127.0.0.1", int.Parse(xfr[3].Substring("127.0.0.1:".Length))))
                Assert.Equal("VER 2 MSNP9 CVR0", say(c, "VER 2 MSNP9 CVR0"));

            IMAgent alice = login(m_alice), bob = login(m_bob);
            alice.addBuddy(m_bob);
            Assert.True(events(alice).Has("buddyInfo " + m_bob + " Online"));

            // the first message of a conversation may come with the archive notice before it
            alice.sendIMMsg(m_bob, "hello bob, " + m_id);
            Assert.True(events(bob).Has("gotIM " + m_alice + " ", "hello bob, " + m_id));
            bob.sendIMMsg(m_alice, "hi alice, " + m_id);
            Assert.True(events(alice).Has("gotIM " + m_bob + " ", "hi alice, " + m_id));

            string convs = AimTests.conversations(m_http, m_cookie, m_alice);
            Assert.Contains("hello bob, " + m_id, convs);
            Assert.Contains("hi alice, " + m_id, convs);
            // both signed in through the proxy are present; bob signed out is not
            Assert.True(present(m_alice) && present(m_bob));
            bob.logout();
            Assert.True(events(alice).Has("buddyInfo " + m_bob + " Offline"));
            Assert.True(present(m_alice) && !present(m_bob));
        }

        [Fact]
        public void BlockedAccountAndBlockedContentGetTheConfiguredNotice()
        {
            web("/setproperty?name=nfBlocked&value=blocked+notice+" + m_id);
            web("/setproperty?name=nfContentBlocked&value=content+notice+" + m_id);
            IMAgent alice = login(m_alice), bob = login(m_bob);

            // bob never allowed: alice's message reaches him as the notice
            web("/confaddloglist?feature=permission&tpl=admin_permission&protocol=msn&alias=false&participant=" + Uri.EscapeDataString(m_bob) + "&always=false");
            alice.sendIMMsg(m_bob, "secret plans " + m_id);
            Assert.True(events(bob).Has("gotIM " + m_alice + " ", "blocked notice " + m_id));
            web("/confremoveloglist?feature=permission&tpl=admin_permission&protocol=msn&name=" + Uri.EscapeDataString(m_bob));

            // a content-block rule: a message with its phrase reaches bob as the notice
            web("/conflogstatus?status=True&feature=contentblock&tpl=admin_contentblock");
            web("/contentblockrule?protocol=msn&group=&name=rule" + m_id + "&value=badword" + m_id);
            alice.sendIMMsg(m_bob, "a badword" + m_id + " here");
            Assert.True(events(bob).Has("gotIM " + m_alice + " ", "content notice " + m_id));
            alice.sendIMMsg(m_bob, "fine " + m_id);
            Assert.True(events(bob).Has("gotIM " + m_alice + " ", "fine " + m_id));
            Assert.False(events(bob).Has("gotIM", "secret plans", 0) || events(bob).Has("gotIM", "badword", 0));
        }

        /// <summary>Whether /userinfo shows the account present (green).</summary>
        private bool present(string account)
        {
            string users = TestEnv.Web(m_http, "GET /?tpl=userinfo", m_cookie, null);
            return Regex.IsMatch(users, "green_dot_10x10.gif(?:(?!</tr>).)*>" + Regex.Escape(account) + "<");
        }

        /// <summary>Sends one line and reads the answer.</summary>
        private static string say(TcpClient c, string line)
        {
            byte[] b = Encoding.ASCII.GetBytes(line + "\r\n");
            c.GetStream().Write(b, 0, b.Length);
            return new StreamReader(c.GetStream()).ReadLine();
        }

        private void web(string path)
        {
            TestEnv.Web(m_http, "GET " + path, m_cookie, null);
        }

        private IMAgent login(string account)
        {
            IMAgent a = IMAgentFactory.createAgent("msn");
            a.setCallback(new Recorder(a));
            a.setUserID(account).setPassword("any").setLoginHost("127.0.0.1").setLoginPort(m_port);
            ((MSNAgent)a).setPassportHost("127.0.0.1").setPassportPort(m_passport.Port);
            m_agents.Add(a);
            a.login();
            Assert.True(events(a).Has("loginSuccessful", ""));
            return a;
        }

        private static Recorder events(IMAgent a) { return (Recorder)a.getCallback(); }

        /// <summary>Keeps every callback as a line: the method name and its arguments.</summary>
        private class Recorder : IMCallback
        {
            private IMAgent m_agent;
            private List<string> m_events = new List<string>();

            public Recorder(IMAgent agent) { m_agent = agent; }

            private void add(params string[] e) { lock (m_events) m_events.Add(string.Join(" ", e)); }

            /// <summary>Waits up to the given time for an event line that starts with start and contains text.</summary>
            public bool Has(string start, string text, int millis = 15000)
            {
                DateTime end = DateTime.Now.AddMilliseconds(millis);
                do
                {
                    lock (m_events)
                        if (m_events.Exists(e => e.StartsWith(start) && e.Contains(text)))
                            return true;
                    Thread.Sleep(50);
                } while (DateTime.Now < end);
                return false;
            }

            public bool Has(string start) { return Has(start, ""); }

            public IMAgent getAgent() { return m_agent; }
            public void group(string group) { }
            public void groupMember(string group, string buddy) { }
            public void groupMembers(string group, string[] buddy) { }
            public void buddyTyping(string buddy) { }
            public void buddyInfo(string buddy, string friendlyName, string status) { add("buddyInfo", buddy, status); }
            public void buddyStatus(string buddy, string status) { add("buddyInfo", buddy, status); }
            public void buddyFriendlyName(string buddy, string friendlyName) { }
            public void loginSuccessful() { add("loginSuccessful"); }
            public void loginFailed(string reason) { add("loginFailed", reason); }
            public void gotIM(string from, string type, string msg) { add("gotIM", from, msg); }
            public void slowDown() { }
            public void shutdownByServer(string reason) { }
            public void addedAsBuddy(string buddyID) { }
        }
    }
}
