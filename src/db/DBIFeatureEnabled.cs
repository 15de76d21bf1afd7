/*
 * Stored object holding one enabled flag. Its setter returns the interface type, so calls can be
 * chained.
 */
namespace dorsalin.db {
	public interface DBIFeatureEnabled : AppDBObject {
		bool isEnabled();
		bool getEnabled();
		DBIFeatureEnabled setEnabled(bool enabled);
	}
}
