/*
 * Interface of a named application database that can be closed, compressed and have records
 * removed by id, and that exposes its DB and its objects by id.
 */
namespace dorsalin.db {
	public interface AppDB {
		string getName();
		
		void close();

		int[] compress();
		void remove(int id);
		
		DB getDB();
		AppDBObject getDBObject(int id);
	}
}
