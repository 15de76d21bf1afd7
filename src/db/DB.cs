namespace dorsalin.db {
	public interface DB {
		string getName();
		/// <summary>
		/// ID of the root object, the starting point for following links.
		/// </summary>
		int getRoot();
		
		/// <summary>
		/// Link types present for an ID; pass each one to getLinks.
		/// </summary>
		byte[] getLinkTypes(int id);
		
		int[] getLinks(int id, byte type);
		void removeLink(int id, byte type, int link);
		
		int createRef();
		void removeRef(int id);
		
		void createLink(int id, byte type, int linkID);
		/// <summary>
		/// Same as createLink for every ID in the array, all under one type.
		/// </summary>
		void createLinks(int id, byte type, int[] linkID);

		// turn off log recording, flush, close file
		void close();
		
		// reads only from disk
		DBRObject getRObject(int id);
		
		// return the uncommited version of the object; otherwise
		// read from disk
		DBWObject getWObject(int id);

		// returns mapping of old id to new id
		// e.g. if mapping[i] = n, then old id is i, new id is n
		int[] compress();

		// reconfigure file handles, etc.
		DB open();
		
		/// <summary>
		/// Flag is read back by isLocalEncoding.
		/// </summary>
		void setLocalEncoding(bool localEncoding);
		bool isLocalEncoding();
	}
}
