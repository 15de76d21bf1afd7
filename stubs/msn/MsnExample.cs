// Example of the agent library (src/agent): two agents made through IMAgentFactory sign in to an MSN
// server (here the stand-in), the first sends the second a message, and every callback is printed.
using System;
using System.Threading;
using dorsalin.agent;
using dorsalin.agent.msn;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.net;

namespace MsnStandIn
{
	public static class MsnExample
	{
		public static int run(string host, int port, int passportPort, string from, string to)
		{
			// Components the agent's connections look up (none configured: no upstream proxy, no flow list).
			ComponentRegistry.add("flowmgr", new FlowMgr());
			ComponentRegistry.add("upstreamproxy", new UpstreamProxyConf());

			IMAgent sender = signIn(host, port, passportPort, from);
			IMAgent receiver = signIn(host, port, passportPort, to);
			PrintingCallback got = (PrintingCallback)receiver.getCallback();

			sender.sendIMMsg(to, "Hello " + to + ", this is " + from);
			bool arrived = got.received.WaitOne(30000);

			sender.logout();
			receiver.logout();
			return arrived ? 0 : 1;
		}

		private static IMAgent signIn(string host, int port, int passportPort, string account)
		{
			IMAgent agent = IMAgentFactory.createAgent("msn");
			agent.setCallback(new PrintingCallback(agent));
			agent.setUserID(account).setPassword("secret").setLoginHost(host).setLoginPort(port);
			((MSNAgent)agent).setPassportHost(host).setPassportPort(passportPort);
			return agent.login();
		}

		private class PrintingCallback : IMCallback
		{
			private IMAgent m_agent;
			public AutoResetEvent received = new AutoResetEvent(false);

			public PrintingCallback(IMAgent agent) { m_agent = agent; }

			private void print(string s) { Console.WriteLine(m_agent.getUserID() + ": " + s); }

			public IMAgent getAgent() { return m_agent; }
			public void group(string group) { print("group " + group); }
			public void groupMember(string group, string buddy) { print("groupMember " + group + " " + buddy); }
			public void groupMembers(string group, string[] buddy) { print("groupMembers " + group + " " + string.Join(",", buddy)); }
			public void buddyTyping(string buddy) { print("buddyTyping " + buddy); }
			public void buddyInfo(string buddy, string friendlyName, string status) { print("buddyInfo " + buddy + " (" + friendlyName + ") " + status); }
			public void buddyStatus(string buddy, string status) { print("buddyStatus " + buddy + " " + status); }
			public void buddyFriendlyName(string buddy, string friendlyName) { print("buddyFriendlyName " + buddy + " " + friendlyName); }
			public void loginSuccessful() { print("loginSuccessful"); }
			public void loginFailed(string reason) { print("loginFailed " + reason); }
			public void gotIM(string from, string type, string msg) { print("gotIM from " + from + " (" + type + "): " + msg); received.Set(); }
			public void slowDown() { print("slowDown"); }
			public void shutdownByServer(string reason) { print("shutdownByServer " + reason); }
			public void addedAsBuddy(string buddyID) { print("addedAsBuddy " + buddyID); }
		}
	}
}
