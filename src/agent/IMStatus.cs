/*
 * Models presence as a fixed set of shared instances, each holding display text that ToString
 * returns; the is… methods test a value against one of those instances.
 */
using System;

namespace dorsalin.agent {
	/// <summary>
	/// Summary description for IMStatus.
	/// </summary>
	public class IMStatus {
		public static IMStatus ONLINE = new IMStatus("Online");
		public static IMStatus OFFLINE = new IMStatus("Offline");
		public static IMStatus BUSY = new IMStatus("Busy");
		public static IMStatus AWAY = new IMStatus("Away");
		public static IMStatus BRB = new IMStatus("Be Right Back");

		private string m_status;

		private IMStatus(string status) {
			m_status = status;
		}

		/// <summary>
		/// Equal either as the same object or by exact text, so two instances built with the same
		/// text still match.
		/// </summary>
		private bool isEqual(IMStatus s) { 
			return  (this == s) || m_status.Equals(s.m_status);
		}

		public override string ToString() {
			return m_status;
		}

		/// <summary>
		/// Each check compares against the shared instance, so the value tested must not be null.
		/// </summary>
		public bool isOnline() { return ONLINE.isEqual(this);}
		public bool isOffline() { return OFFLINE.isEqual(this); }
		public bool isBusy() { return BUSY.isEqual(this);}
		public bool isAway() { return AWAY.isEqual(this);}
		public bool isBRB() { return BRB.isEqual(this);}
	}
}
