/*
 * Writes the login form fragment: a user ID field, a password field, submit and reset buttons, and
 * two notes about logging in as admin and changing the password.
 */
using System.Collections;
using dorsalin.framework;
using dorsalin.db;
using System.Text;
namespace dorsalin.httpd.ui
{
    public class LoginPage : BasePage
    {
	public override void processRequest(
	    IMArchiveDB db,
	    string uri,
	    string request,
	    string user,
	    Hashtable param,
	    StringBuilder buf )
	{
	    db.getDB().setLocalEncoding( true );

	    ConfigurationMap conf = new ConfigurationMap( param );

	    // The action /logincmd and the input names userid and password must stay in step with
	    // LoginCmd, which reads exactly those parameters.
	    buf.Append( "<form action=\"/logincmd\" method=\"POST\">" );

	    buf.Append( "<table cellpadding=2>" );

	    buf.Append( "<tr><td colspan=3><font class=\"heading\">Please Login</font></td></tr>" );

	    // Both inputs are always rendered empty, so nothing from a previous attempt is echoed
	    // back.
	    buf.Append( "<tr><td>User ID&nbsp;</td><td>:</td><td><input size=30 type=\"text\" name=\"userid\" value=\"\"></td></td></tr>" );

	    buf.Append( "<tr><td>Password&nbsp;</td><td>:</td><td><input size=30 type=\"password\" name=\"password\" value=\"\"></td></td></tr>" );

	    buf.Append( "<tr><td colspan=\"3\">&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;<input type=\"submit\" value=\"Login\">&nbsp;&nbsp;<input type=\"reset\"></td></tr>" );

	    buf.Append( "<tr><td colspan=3>&nbsp;</td></tr>" );

	    buf.Append( "<tr><td colspan=3><font size=\"-1\"><b>Note: </b>Login as <i>admin</i> to customize IM policies. Default password is same as login id.</td></tr>" );

	    buf.Append( "<tr><td colspan=3><font size=\"-1\"><b>Note: </b>Please change password after first login. This can be done by navigating to <i>Change password</i> under <i>Administration</i> menu option.</font></td></tr>" );

	    buf.Append( "</table>" );

	    buf.Append( "</form>" );
	}

    } // class
} // namespace
