/*
 * Interface that checks, sets, adds and removes userid and password pairs, reporting each outcome
 * as a bool.
 */
namespace dorsalin.proxy.security {
	public interface Authenticator {
		bool authenticate(string userid, string password);

		bool setPassword(string userid, string password);

		bool removeUser(string userid);

		bool addUser(string userid, string password);
	}
}
