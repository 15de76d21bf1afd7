namespace dorsalin.db {
	using System.Collections;

	/**
	 * This interface controls which acct ids are enable or disabled for each
	 * type of sub-agent per account.
	 */
	public interface DBFeatureConfig {
		// return true if id should be processed
		bool isAllowed(AccountID id);
		/// <summary>
		/// Checks one account; the three-argument form checks a sender and recipient pair.
		/// </summary>
		bool isAllowed(string protocol, string acctid);
		bool isAllowed(string protocol, string from, string to);
		
		bool isEnabled();
		bool isInAlwaysList(string protocol, string userid);
		bool isInNeverList(string protocol, string userid);
		ArrayList[] getAlwaysAndNeverList();
		
		void setEnabled(IMArchiveDB db, bool enabled);
		void setEnabled(bool enabled);
		/// <summary>
		/// always true adds the account to the always list, false to the never list.
		/// </summary>
		void addToList(IMArchiveDB db, AccountID id, bool always);
		void addToList(AccountID id, bool always);
		void addToNeverList(AccountID id);
		void addToAlwaysList(AccountID id);
		void removeFromList(AccountID id);

		// returns all group names beginning with intra-
		string[] getIntraGroups();
		void addToIntraGroup(IMArchiveDB db, DBGroup group);
		void removeFromIntraGroup(IMArchiveDB db, DBGroup group);
		/// <summary>
		/// Array overload checks the sender against several recipients at once.
		/// </summary>
		bool isInIntraGroup(string protocol, string from, string[] to);
		bool isInIntraGroup(string protocol, string from, string to);
		bool isInIntraGroup(AccountID[] id);

		/// <summary>
		/// Database ID of this configuration record.
		/// </summary>
		int getID();
	}
}
