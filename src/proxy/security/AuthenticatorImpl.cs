using dorsalin.db;
using dorsalin.util;
using dorsalin.proxy.archive;
using dorsalin.proxy.core;

namespace dorsalin.proxy.security {
	/// <summary>
	/// Checks web UI logins against what the archive keeps: the administrator "admin" against the
	/// md5 of its password in the property "adminpwd", every other user against the login
	/// accounts, which only sign in while additional login accounts are enabled. Passwords are
	/// stored as md5 hex only.
	/// </summary>
	public class AuthenticatorImpl : LookupCapability, Authenticator {
		private const string ADMIN = "admin";

		public bool authenticate(string userid, string password) {
			MsgArchive archive = cArchive();
			string md5 = Helper.md5hex(password);
			if (ADMIN.Equals(userid))
				return md5.Equals(archive.getProperty(Constants.ADMIN_PWD_NAME));
			// the mail mode has no login accounts
			DBFeatureConfig loginAccts = cLoginAcctsConf();
			return loginAccts != null && loginAccts.isEnabled()
				&& archive.authenticateLoginAcct(userid, md5);
		}

		public bool setPassword(string userid, string password) {
			if (ADMIN.Equals(userid)) {
				cArchive().setProperty(Constants.ADMIN_PWD_NAME, Helper.md5hex(password));
				return true;
			}
			return cArchive().setLoginAcctPassword(userid, Helper.md5hex(password));
		}

		public bool removeUser(string userid) {
			return !ADMIN.Equals(userid) && cArchive().removeLoginAcct(userid);
		}

		public bool addUser(string userid, string password) {
			return !ADMIN.Equals(userid) && cArchive().addLoginAcct(userid, Helper.md5hex(password));
		}
	}
}
