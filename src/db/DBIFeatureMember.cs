/*
 * Stored object holding a protocol, a userid and an enabled flag. Each setter returns the
 * interface type, so calls can be chained.
 */
namespace dorsalin.db {
	public interface DBIFeatureMember : AppDBObject {
		string getProtocol();			 DBIFeatureMember setProtocol(string protocol);
		string getUserid();				 DBIFeatureMember setUserid(string userid);
		bool isEnabled();
		bool getEnabled();				 DBIFeatureMember setEnabled(bool enabled);
	}
}
