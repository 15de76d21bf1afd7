/*
 * Renders the home page summary into the caller's buffer as up to three HTML tables. The IM table
 * always appears. It counts only the conversations and presences that survive aclFilter for the
 * requesting user. The email table appears only when the smtpenabled or pop3enabled parameter flag
 * is true, and the FTP table only when ftpenabled is true. Their counts come from the unfiltered
 * mail and file transfer lists. IndexPage adds those three flags before it dispatches to a content
 * template.
 */
using System.Collections;
using dorsalin.framework;
using dorsalin.db;
using dorsalin.net;
using dorsalin.net.smtp;
using dorsalin.net.pop3;
using dorsalin.net.ftp;
using dorsalin.util;
using System.Text;

using dorsalin.proxy.archive;
namespace dorsalin.httpd.ui
{
    public class HomePage : BasePage
    {
	public override void processRequest(
	    IMArchiveDB db,
	    string uri,
	    string request,
	    string user,
	    Hashtable param,
	    StringBuilder buf )
	{
	    // Every page template in this set makes this call on the archive database before it reads
	    // from it.
	    db.getDB().setLocalEncoding( true );

	    ConfigurationMap conf = new ConfigurationMap( param );


	    // The conversation count shown is the length of this filtered array, not the database
	    // total.
	    DBConversation[] convs = aclFilter(user, db.getConversations());

	    int msgs = 0;

	    int secmsgs = 0;

	    int secconvs = 0;


	    for( int i = 0; i < convs.Length; i++ )

	    {

		DBConversation conv = ( DBConversation ) convs[i];

		msgs += conv.getMessageCount();

		int tmpSecMsgs = conv.getSecureMessageCount();

		secmsgs += tmpSecMsgs;

		// A conversation adds to secconvs once if it has any secure message. For example, secure
		// counts 3, 0 and 1 give secmsgs 4 and secconvs 2.
		if( tmpSecMsgs > 0 )
		    secconvs++;

	    }

	    string strConvSecMsgs = "";

	    // Builds the suffix that follows the secure message total: empty for 0, singular for 1 and
	    // plural otherwise.
	    switch(secconvs)
	    {
		case 0: strConvSecMsgs = ""; break;
		case 1: strConvSecMsgs = " in 1 conversation"; break;
		default: strConvSecMsgs = " in " + secconvs + " conversations"; break;
	    }

	    buf.Append( "<table cellpadding=2>" );

	    buf.Append( "<tr><td colspan=3><font class=\"heading\">IM Status</font></td></tr>" );

	    buf.Append( "<tr><td>Conversations</td><td>&nbsp;:&nbsp;</td><td>" );

	    buf.Append( TypeConv.toString( convs.Length ) );

	    buf.Append( "</td></tr>" );


	    buf.Append( "<tr><td>Messages</td><td>&nbsp;:&nbsp;</td><td>" );

	    buf.Append( TypeConv.toString( msgs ) );

	    buf.Append( "</td></tr>" );

	    buf.Append( "<tr><td>Secure Messages</td><td>&nbsp;:&nbsp;</td><td>" );

	    // The int is concatenated with the suffix before conversion, so with the numbers above the
	    // cell reads "4 in 2 conversations".
	    buf.Append( TypeConv.toString(secmsgs + strConvSecMsgs ));

	    buf.Append( "</td></tr>" );

	    buf.Append( "<tr><td>Known Users</td><td>&nbsp;:&nbsp;</td><td>" );

	    // Known users is the number of presences left after the same per-user ACL filter.
	    buf.Append( TypeConv.toString( aclFilter(user,db.getPresences()).Length ) );

	    buf.Append( "</td></tr>" );

	    buf.Append( "</table>" );

	    bool smtpEnabled = conf.get("smtpenabled").getBoolean();

	    bool pop3Enabled = conf.get("pop3enabled").getBoolean();

	    // The email table is built when either mail flag is on.
	    if(pop3Enabled|| smtpEnabled )
	    {
		DBMailMessage[] mailMessages = db.getMailMessages();

		int sentMessages = 0;
		int sentSecureMessages = 0;
		int receivedMessages = 0;
		int receivedSecureMessages = 0;

		// Every message is either outgoing or not, so sent plus received equals the array length,
		// and each secure count is a subset of its side.
		for(int i = 0 ; i < mailMessages.Length ; i++)
		{
		    DBMailMessage message = (DBMailMessage)mailMessages[i];
		    if( message.isOutgoing())
		    {
			sentMessages++;
			if(message.isSecure())
			{
			    sentSecureMessages++;
			}
		    }
		    else
		    {
			receivedMessages++;
			if(message.isSecure())
			{
			    receivedSecureMessages++;
		    	}
		    }
		}


	buf.Append( "<br>" );

	    buf.Append( "<table cellpadding=2>" );

	    buf.Append( "<tr><td colspan=3><font class=\"heading\">Email Status</font></td></tr>" );

	    buf.Append( "<tr><td>Secure Sent Messages</td><td>&nbsp;:&nbsp;</td><td>" );

	    buf.Append( TypeConv.toString( sentSecureMessages ));

	    buf.Append( "</td></tr>" );


	    buf.Append( "<tr><td>Sent Messages</td><td>&nbsp;:&nbsp;</td><td>" );

	    buf.Append( TypeConv.toString( sentMessages ));

	    buf.Append( "</td></tr>" );

	    buf.Append( "<tr><td>Secure Received Messages</td><td>&nbsp;:&nbsp;</td><td>" );

	    buf.Append( TypeConv.toString( receivedSecureMessages));

	    buf.Append( "</td></tr>" );

	    buf.Append( "<tr><td>Received Messages</td><td>&nbsp;:&nbsp;</td><td>" );

	    buf.Append( TypeConv.toString( receivedMessages ));

	    buf.Append( "</td></tr>" );

	    buf.Append( "</table>" );

	}

	    // FTP counters use the same split: anything that is not an upload counts as a download,
	    // and the secure counts are subsets.
	    bool ftpEnabled = conf.get("ftpenabled").getBoolean();

	    if(ftpEnabled)
	    {
		DBFileTransfer[] fileTransfer = db.getFileTransfers();

		int uploadedFiles = 0;
		int uploadedSecureFiles = 0;
		int downloadedFiles = 0;
		int downloadedSecureFiles = 0;

		for(int i = 0 ; i < fileTransfer.Length ; i++)
		{
		    DBFileTransfer ft = (DBFileTransfer)fileTransfer[i];
		    if( ft.isUpload() )
		    {
			uploadedFiles++;
			if(ft.isSecure())
			{
			    uploadedSecureFiles++;
			}
		    }
		    else
		    {
			downloadedFiles++;
			if(ft.isSecure())
			{
			    downloadedSecureFiles++;
		    	}
		    }
		}



		buf.Append( "<br>" );

		buf.Append( "<table cellpadding=2>" );

		buf.Append( "<tr><td colspan=3><font class=\"heading\">FTP Status</font></td></tr>" );

		buf.Append( "<tr><td>Secure File Uploads</td><td>&nbsp;:&nbsp;</td><td>" );

		buf.Append( TypeConv.toString( uploadedSecureFiles ));

		buf.Append( "</td></tr>" );


		buf.Append( "<tr><td>File Uploads</td><td>&nbsp;:&nbsp;</td><td>" );

		buf.Append( TypeConv.toString( uploadedFiles ));

		buf.Append( "</td></tr>" );

		buf.Append( "<tr><td>Secure File Downloads</td><td>&nbsp;:&nbsp;</td><td>" );

		buf.Append( TypeConv.toString( downloadedSecureFiles));

		buf.Append( "</td></tr>" );

		buf.Append( "<tr><td>File Downloads</td><td>&nbsp;:&nbsp;</td><td>" );

		buf.Append( TypeConv.toString( downloadedFiles ));

		buf.Append( "</td></tr>" );

		buf.Append( "</table>" );

	    }
	}
    } // class
} // namespace
