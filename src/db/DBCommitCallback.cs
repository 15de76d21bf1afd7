/*
 * Callback interface that is handed the AppDBObject named in a commitDone call.
 */
namespace dorsalin.db {
	public interface DBCommitCallback {
		void commitDone(AppDBObject obj);
	}
}
