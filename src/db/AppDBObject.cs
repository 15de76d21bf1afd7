namespace dorsalin.db {
	public interface AppDBObject {
		int getID();
		byte getType();
		
		AppDBObject readAll();

		/*
		 This method exists to support the way we treat cached objects.
		 Since some objects may be deleted for real, subsequent readAll()
		 might not return it. Therefore, we need this method to support
		 the "not committed yet" semantic.
		 */
		AppDBObject discardChanges();
		/// <summary>
		/// set() changes stay pending until commit(); discardChanges() drops them instead.
		/// </summary>
		AppDBObject commit();
		
		string[] getPropertyNames();
		int getPropertyCount();
		/// <summary>
		/// Values are strings only; callers convert other types themselves.
		/// </summary>
		AppDBObject set(string name, string value);
		string get(string name);
	}
}
