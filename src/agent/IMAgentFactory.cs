/*
 * Groups three pieces used around agents: a plain buddy record, a factory that finds an agent
 * class by protocol name through reflection and builds it, and a default callback that only writes
 * each event it receives to the log. The factory and the callback do not depend on each other, and
 * a proxy can pass IMDefaultCallback to setCallback when it has nothing to do with events but log
 * them.
 */
using System;

namespace dorsalin.agent
{
	/// <summary>
	/// Public fields, so any holder can change a record after it is made; ToString joins the three
	/// values with ", " in the order ID, friendly name, status.
	/// </summary>
	public class BuddyInfo {
		public string		buddyID;
		public string		friendlyName;
		public string		status;

		public BuddyInfo(string buddyID,string friendlyName,string status) {
			this.buddyID = buddyID; 
			this.friendlyName = friendlyName;
			this.status = status;
		}

		public override string ToString() {
			return buddyID+", "+friendlyName+", "+status;
		}
	}



	/// <summary>
	/// Builds the agent type name from the protocol, with "msn" giving dorsalin.agent.msn.MSNAgent,
	/// and calls its parameterless constructor.
	/// </summary>
	public class IMAgentFactory {
		/// <summary>
		/// Any failure gives null instead of an exception: a null protocol, a type name that
		/// Type.GetType cannot resolve (it then returns null and the next line throws), a type
		/// without a parameterless constructor, a throwing constructor, or a type that does not
		/// implement IMAgent.
		/// </summary>
		public static IMAgent createAgent(string protocol) {
			try {
				string impl = "dorsalin.agent." + protocol.ToLower() + "." + protocol.ToUpper() + "Agent";
				Type t = Type.GetType(impl);
				return (IMAgent) t.GetConstructor(new Type[]{}).Invoke(new object[]{});
			} catch (Exception) {
				return null;
			}
		}

		public static bool isProtocolSupported(string protocol) {
			// Builds a whole agent only to test it and then drops it, so every check runs that
			// agent's constructor.
			return (createAgent(protocol) != null);
		}
	}

		
	/// <summary>
	/// The agent given here is only kept for getAgent; no event handler uses it.
	/// </summary>
	public class IMDefaultCallback : log.LogCapability, IMCallback {
		protected IMAgent m_agent;
		
		public IMDefaultCallback(IMAgent agent) {
			m_agent = agent;
		}

		public IMAgent getAgent() { return m_agent; }

		public void buddyInfo(string buddy, string friendlyName, string status) {
			log().info("BuddyInfo: "+ friendlyName + "(" + buddy + ") -> " + status);
		}

		public void loginSuccessful() {
			log().info("LoginSuccessful");
		}

		public void loginFailed(string reason) {
			log().info("Login Failed: " + reason);
		}

		/// <summary>
		/// The only virtual handler, so a subclass can take incoming messages while keeping the
		/// logging of every other event.
		/// </summary>
		public virtual void gotIM(string from, string type, string msg) {
			if (type != null)
				log().info("Got IM " + from + ": " + "(" + type + ") " + msg);
			else
				log().info("Got IM " + from + ": " + msg);
		}

		public void slowDown() {
			log().info("SLOW Down");
		}

		public void shutdownByServer(string reason) {
			log().info("shutdownByServer: " + reason);
		}

		public void buddyStatus(string buddy, string status) {
			log().info("buddyStatus: " + buddy + ", " + status);
		}

		public void buddyFriendlyName(string buddy, string friendlyName) {
			log().info("buddyFriendlyName: " + buddy + ", " + friendlyName);
		}

		public void group(string group) {
			log().info("group: " + group);
		}

		public void buddyTyping(string buddy) {
			log().info("typing: " + buddy);
		}
		
		public void groupMember(string group, string buddy) {
			log().info("groupMember: " + group + ":" + buddy);
		}

		/// <summary>
		/// Joins the members with bare commas, for example ["a","b","c"] logs "group:a,b,c"; an
		/// empty array logs an empty list and a null array throws.
		/// </summary>
		public void groupMembers(string group, string[] buddy) {
			System.Text.StringBuilder p = new System.Text.StringBuilder();
			for (int i = 0; i < buddy.Length; i ++) {
				if (i != 0) p.Append(",");
				p.Append(buddy[i]);
			}
			log().info("groupMembers: " + group + ":" + p.ToString());
		}

		public void addedAsBuddy(string buddyID) {
			log().info("addAsBuddy: " + buddyID);
		}
	}
}
