/*
 * Keeps a table of random tokens, each tied to a sender address and a user id, guarded by a lock
 * on the instance. addUser issues tokens, and getUser resolves one only for the matching address
 * and refreshes it. Periodic purgeStale calls age and drop tokens nobody resolves.
 */
using System;
using System.Collections;

using dorsalin.util;

namespace dorsalin.proxy.security
{
	public class AuthTokenImpl : LookupCapability, AuthToken
	{
		private Hashtable m_tokenMap = new Hashtable();

		public void purgeStale()
		{
			lock (this)
			{
				// Keys are gathered first because removing from a Hashtable while enumerating its
				// Keys throws InvalidOperationException.
				ArrayList staleKeys = new ArrayList();

				// drop tokens that went unused for too long, age the others
				foreach (object key in m_tokenMap.Keys)
				{
					TokenInfo info = (TokenInfo) m_tokenMap[key];
					if (info.isStale())
						staleKeys.Add(key);
					else
						info.stale();
				}

				int count = staleKeys.Count;
				for (int i=0; i<count; i++)
					m_tokenMap.Remove(staleKeys[i]);
			}
		}

		public string getUser(string token, string fromAddr)
		{
			lock (this)
			{
				TokenInfo info = (TokenInfo) m_tokenMap[token];
				if (info != null && info.fromAddress.Equals(fromAddr))
				{
					info.unsetStale();
					return info.userid;
				}

				return null;
			}
		}

		public void removeToken(string token)
		{
			lock (this)
			{
				if (token != null)
					m_tokenMap.Remove(token);
			}
		}

		public string addUser(string fromAddr, string userid)
		{
			lock (this)
			{
				TokenInfo info = new TokenInfo(fromAddr, userid);
				string token = Helper.toHex(dorsalin.security.crypto.CryptoFactory.RNG().nextBytes(16));
				m_tokenMap[token] = info;
				return token;
			}
		}


		public class TokenInfo
		{
			/// <summary>
			/// A fresh token survives six purgeStale calls, counting 6 down to 0, and is removed on
			/// the seventh unless getUser resets it in between.
			/// </summary>
			public const int STALE_COUNTER_THRESHOLD = 6;

			public string fromAddress;
			public string userid;
			public int staleCounter;

			public TokenInfo(string addr, string userid)
			{
				fromAddress = addr;
				this.userid = userid;
				staleCounter = STALE_COUNTER_THRESHOLD;
			}

			public bool isStale()
			{
				return staleCounter <= 0;
			}

			public void stale()
			{
				staleCounter--;
			}

			public void unsetStale()
			{
				staleCounter = STALE_COUNTER_THRESHOLD;
			}
		}
	}
}
