/*
 * Fills the page buffer with IP group information. It fetches the archive component through
 * LookupCapability.cArchive and lets ipgroupInfo append directly to the buffer, so the request
 * parameters and user are not consulted.
 */
using System.Collections;
using System.Text;

using dorsalin.framework;
using dorsalin.db;
using dorsalin.util;
using dorsalin.net;
using dorsalin.net.smtp;
using dorsalin.net.pop3;

using dorsalin.proxy;
using dorsalin.proxy.core;
using dorsalin.proxy.smtp;
using dorsalin.proxy.pop3;
using dorsalin.proxy.LDAP;
using dorsalin.proxy.kd;
using dorsalin.proxy.archive;

namespace dorsalin.httpd.ui
{
    public class IMAcctIPGroupPage : BasePage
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

	    MsgArchive archive = LookupCapability.cArchive();
	    archive.ipgroupInfo(buf);
	}

    } // class
} // namespace
