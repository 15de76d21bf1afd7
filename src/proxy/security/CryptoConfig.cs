/*
 * Reads two integer settings, key-poll-time and key-poll-attempts, from child nodes of the given
 * configuration once at construction, and exposes them through getters and ToString.
 */
using dorsalin.framework;

namespace dorsalin.proxy.security
{
	public class CryptoConfig
	{
		private int m_keyPollTime;
		private int m_keyPollAttempts;

		public CryptoConfig(dorsalin.framework.Configuration conf)
		{
			m_keyPollTime = conf.getChild("key-poll-time").getValue().getInt();
			m_keyPollAttempts = conf.getChild("key-poll-attempts").getValue().getInt();
		}

		public int getKeyPollAttempts()
		{
			return m_keyPollAttempts;
		}

		public int getKeyPollTime()
		{
			return m_keyPollTime;
		}

		public override string ToString()
		{
			return "poll-time="+m_keyPollTime+", poll-attempts="+m_keyPollAttempts;
		}
	}
}
