using System;
using System.Collections;
using dorsalin.framework;
using dorsalin.net;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// Adds a login account from the form of the login accounts page (userid, password,
	/// verifypwd). Nothing is added when the two passwords differ or the user id is not one the
	/// form allows.
	/// </summary>
	public class AdminAddAcctCmd : BaseCmd
	{
		public override bool isAdminCmd() { return true; }

		public override void processRequest(string uri, string request, string user, Hashtable param, Connection output)
		{
			ConfigurationMap cFull = new ConfigurationMap(param);
			// User IDs are case insensitive, so they are kept in lower case.
			string uid = cFull.get("userid", "").getString().ToLower();
			string pwd = cFull.get("password", "").getString();
			string verifyPwd = cFull.get("verifypwd", "").getString();
			string tpl = cFull.get("tpl", "admin_usermgmt").getString();

			if (isValidUserid(uid) && pwd.Equals(verifyPwd))
			{
				cAuthenticator().addUser(uid, pwd);
			}

			throw new RedirectException("/?tpl=" + tpl);
		}

		/// <summary>
		/// Letters, digits, '@' and '.', as the note of the form says.
		/// </summary>
		private bool isValidUserid(string uid)
		{
			if (uid.Length == 0)
				return false;
			foreach (char c in uid)
			{
				if (!Char.IsLetterOrDigit(c) && c != '@' && c != '.')
					return false;
			}
			return true;
		}
	}
}
