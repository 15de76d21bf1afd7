using System.Collections;
using dorsalin.framework;
using dorsalin.net;

namespace dorsalin.httpd.ui
{
	/// <summary>
	/// Changes the signed-in user's own password from the change password form (currpwd, newpwd,
	/// verifypwd). On success the user is signed out to log in again with the new password;
	/// otherwise the form is shown again and nothing changes.
	/// </summary>
	public class ChangePasswordCmd : BaseCmd
	{
		public override bool isAdminCmd() { return false; }

		public override void processRequest(string uri, string request, string user, Hashtable param, Connection output)
		{
			ConfigurationMap cFull = new ConfigurationMap(param);
			string currPwd = cFull.get("currpwd", "").getString();
			string newPwd = cFull.get("newpwd", "").getString();
			string verifyPwd = cFull.get("verifypwd", "").getString();

			if (newPwd.Equals(verifyPwd) && cAuthenticator().authenticate(user, currPwd)
				&& cAuthenticator().setPassword(user, newPwd))
			{
				throw new LogoutRedirectException("/");
			}

			throw new RedirectException("/?tpl=admin_changepassword");
		}
	}
}
