using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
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
    /// The MSN agent library (agent/msn) made through IMAgentFactory, against the MSN stand-in
    /// (stubs/msn: notification server, switchboard and Passport on 127.0.0.1).
    /// </summary>
    public class MsnAgentTests : IDisposable
    {
        private const string ALICE = "alice@example.com", BOB = "bob@example.com";
        private MsnServer m_msn;
        private PassportServer m_passport;
        private List<IMAgent> m_agents = new List<IMAgent>();

        public MsnAgentTests()
        {
            TestEnv.Init();
            m_passport = new PassportServer(IPAddress.Loopback).start(0);
            m_msn = new MsnServer(IPAddress.Loopback, ALICE, BOB).start(0);
        }

        public void Dispose()
        {
            foreach (IMAgent a in m_agents)
                try { a.logout(); } catch (Exception) { }
            m_msn.stop();
            m_passport.stop();
        }

        private IMAgent agent(string account)
        {
            IMAgent a = IMAgentFactory.createAgent("msn");
            a.setCallback(new Recorder(a));
            a.setUserID(account).setPassword("any").setLoginHost("127.0.0.1").setLoginPort(m_msn.Port);
            ((MSNAgent)a).setPassportHost("127.0.0.1").setPassportPort(m_passport.Port);
            m_agents.Add(a);
            return a;
        }

        private IMAgent login(string account)
        {
            IMAgent a = agent(account).login();
            Assert.True(events(a).Has("loginSuccessful"));
            Assert.True(a.getStatus().isOnline());
            return a;
        }

        private static Recorder events(IMAgent a) { return (Recorder)a.getCallback(); }

        [Fact]
        public void MessagesGoBothWaysAndAfterEndChat()
        {
            IMAgent alice = login(ALICE), bob = login(BOB);

            alice.sendIMMsg(BOB, "hello bob");
            Assert.True(events(bob).Has("gotIM " + ALICE + " hello bob"));
            // bob answers on the switchboard alice invited him to
            bob.sendIMMsg(ALICE, "hi alice");
            Assert.True(events(alice).Has("gotIM " + BOB + " hi alice"));

            // bob leaves the chat; alice's next messages open a new one
            bob.endChat(ALICE);
            Thread.Sleep(1500);
            alice.sendIMMsgs(BOB, new System.Collections.ArrayList { "still there?", "bob?" });
            Assert.True(events(bob).Has("gotIM " + ALICE + " still there?"));
            Assert.True(events(bob).Has("gotIM " + ALICE + " bob?"));
        }

        [Fact]
        public void ContactAddedAcceptedListedAndRemoved()
        {
            IMAgent alice = login(ALICE), bob = login(BOB);

            alice.addBuddy(BOB);
            Assert.True(events(bob).Has("addedAsBuddy " + ALICE));
            Assert.True(events(alice).Has("buddyInfo " + BOB + " Online"));
            Assert.True(alice.isBuddy(BOB));
            bob.acceptBuddy(ALICE);
            Assert.Equal(new[] { ALICE }, m_msn.getList(BOB, "AL"));

            // signed in again, alice gets bob from her contact list
            alice.logout();
            alice = login(ALICE);
            Assert.True(events(alice).Has("buddyInfo " + BOB + " Offline"));
            Assert.True(alice.isBuddy(BOB));

            alice.removeBuddy(BOB);
            Assert.False(alice.isBuddy(BOB));
            Assert.Empty(m_msn.getList(ALICE, "FL"));
        }

        [Fact]
        public void StatusChangeReachesContacts()
        {
            IMAgent alice = login(ALICE), bob = login(BOB);
            alice.addBuddy(BOB);
            Assert.True(events(alice).Has("buddyInfo " + BOB + " Online"));

            bob.setStatus(IMStatus.BUSY);
            Assert.True(bob.getStatus().isBusy());
            Assert.True(events(alice).Has("buddyInfo " + BOB + " Busy"));
            // "offline" for the agent is hidden on the server: contacts see bob leave
            bob.setStatus(IMStatus.OFFLINE);
            Assert.True(events(alice).Has("buddyInfo " + BOB + " Offline"));
        }

        [Fact]
        public void RefusedLoginFailsAtOnce()
        {
            IMAgent carol = agent("carol@example.com");
            Stopwatch watch = Stopwatch.StartNew();
            IMException.NotAllowed e = Assert.Throws<IMException.NotAllowed>(() => carol.login());
            Assert.Equal("911", e.getServerMessage());
            Assert.True(watch.Elapsed.TotalSeconds < 30, "refused after " + watch.Elapsed);
            Assert.True(events(carol).Has("loginFailed"));
            Assert.False(events(carol).Has("loginSuccessful", 0));
        }

        /// <summary>Keeps every callback as a line: the method name and its arguments.</summary>
        internal class Recorder : IMCallback
        {
            private IMAgent m_agent;
            private List<string> m_events = new List<string>();

            public Recorder(IMAgent agent) { m_agent = agent; }

            private void add(params string[] e) { lock (m_events) m_events.Add(string.Join(" ", e)); }

            /// <summary>Waits up to the given time for an event line starting with the text.</summary>
            public bool Has(string start, int millis = 15000)
            {
                DateTime end = DateTime.Now.AddMilliseconds(millis);
                do
                {
                    lock (m_events)
                        if (m_events.Exists(e => e.StartsWith(start)))
                            return true;
                    Thread.Sleep(50);
                } while (DateTime.Now < end);
                return false;
            }

            public IMAgent getAgent() { return m_agent; }
            public void group(string group) { add("group", group); }
            public void groupMember(string group, string buddy) { add("groupMember", group, buddy); }
            public void groupMembers(string group, string[] buddy) { add("groupMembers", group); }
            public void buddyTyping(string buddy) { add("buddyTyping", buddy); }
            public void buddyInfo(string buddy, string friendlyName, string status) { add("buddyInfo", buddy, status); }
            public void buddyStatus(string buddy, string status) { add("buddyStatus", buddy, status); }
            public void buddyFriendlyName(string buddy, string friendlyName) { add("buddyFriendlyName", buddy); }
            public void loginSuccessful() { add("loginSuccessful"); }
            public void loginFailed(string reason) { add("loginFailed", reason); }
            public void gotIM(string from, string type, string msg) { add("gotIM", from, msg); }
            public void slowDown() { add("slowDown"); }
            public void shutdownByServer(string reason) { add("shutdownByServer", reason); }
            public void addedAsBuddy(string buddyID) { add("addedAsBuddy", buddyID); }
        }
    }
}
