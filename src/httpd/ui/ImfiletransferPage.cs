/*
 * Renders the IM file transfer list. It reads the sort column and direction from the parameters
 * and keeps the user's permitted transfers for three protocols. It then counts uploads and
 * downloads, sorts with a two-key comparator, and writes a summary table followed by a form of
 * checkable rows that posts the selected IDs to the remove handler. Column headers are links,
 * built by getURIParam, that reload the same template with a new sort and order. getSortOrderImg
 * marks the active column with an arrow.
 */
using System;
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
using dorsalin.proxy.LDAP;
using dorsalin.proxy.kd;
using dorsalin.proxy.archive;
namespace dorsalin.httpd.ui
{
    public class ImfiletransferPage : BasePage
    {
	public override void processRequest( IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf )
	{
	    db.getDB().setLocalEncoding( true );

	    ConfigurationMap conf = new ConfigurationMap( param );

	    string tpl = conf.get( "tpl" ).getString();
	    string sort = "time";

	    if(conf.isExists("sort"))
	    {
		// sort defaults to "time". Any other value is accepted as is and passed straight to the
		// comparator.
		sort = conf.get( "sort", "time" ).getString();
	    }

	    bool order = false;

	    // With no explicit order, the direction depends on the column: true for protocol, from,
	    // to, file, directory, secure and upload, and false for time or any unrecognised column.
	    if(!conf.isExists("order"))
	    {
		if( sort.Equals( "protocol" ) )
		    order = true;
		else if( sort.Equals( "from" ) )
		    order = true;
		else if( sort.Equals( "to" ) )
		    order = true;
		else if( sort.Equals( "file" ) )
		    order = true;
		else if( sort.Equals( "directory" ) )
		    order = true;
		else if( sort.Equals( "time" ) )
		    order = false;
		else if( sort.Equals( "secure" ) )
		    order = true;
		else if( sort.Equals( "upload" ) )
		    order = true;
	    }
	    else
	    {
		// An explicit order parameter overrides the per-column default.
		order = conf.get( "order" ).getBoolean();
	    }

	    bool liteKeyEnabled = conf.get( "lklite" ).getBoolean();

	    // Format used for the Time column: abbreviated month, day, 12-hour time with AM/PM, then
	    // year.
	    const string timeFormat = "MMM d, h:mm tt yyyy";


	    DBFileTransfer[] fileTransfers = aclFilter(user,db.getFileTransfers());

	    // Converts stored transfer times into DateTime values for display.
	    TimeOffset tf = (TimeOffset)ComponentRegistry.get("time-offset");

	    int uploadedFiles = 0;

	    int uploadedSecureFiles = 0;

	    int receivedFiles = 0;

	    int receivedSecureFiles = 0;

	    // Emptying the array instead of returning still renders the summary and the header row,
	    // with zero counts and no data rows.
	    if(liteKeyEnabled ||  !cFTAuditConf().isEnabled())
	    {
		fileTransfers = new DBFileTransfer[0];
	    }

	    ArrayList imftlist = new ArrayList();
	    for( int i = 0; i < fileTransfers.Length; i++ )
	    {

			DBFileTransfer fileTransfer = ( DBFileTransfer ) fileTransfers[i];
			string protocol = fileTransfer.getProtocol() ;
	    	// Only the PROTO_MSN, PROTO_AIM and PROTO_YIM protocols are kept. Transfers on any
	    	// other protocol are dropped from both the totals and the listed rows.
	    	if( protocol.Equals( Constants.PROTO_MSN ) ||
	    				protocol.Equals( Constants.PROTO_AIM ) ||
	    				protocol.Equals( Constants.PROTO_YIM ) )
	    	{

			imftlist.Add(fileTransfer);
			if( fileTransfer.isUpload() )
			{
		    	uploadedFiles++;
		    	if( fileTransfer.isSecure() )
			    	uploadedSecureFiles++;
			}
			else
			{
	   		 	receivedFiles++;
		    	if( fileTransfer.isSecure() )
			    	receivedSecureFiles++;

			}
	    	}
	    }

	    // The kept transfers are copied back into a typed array so that Array.Sort can order them.
	    fileTransfers = new DBFileTransfer[imftlist.Count];
	    imftlist.CopyTo(fileTransfers);

	    Array.Sort( fileTransfers, getComparator( sort, order ) );

	    string uploadParam = "";
	    string uploadSortOrder = "";
	    MsgArchive archive = LookupCapability.cArchive();

	    buf.Append( "<table cellpadding=2>" );

	    buf.Append( "<tr><td colspan=3><font class=\"heading\">File Transfer</font></td></tr>" );

	    buf.Append( "<tr><td>Files uploaded</td><td>&nbsp;:&nbsp;</td><td>" );
	    buf.Append( TypeConv.toString( uploadedFiles ) );
	    buf.Append( "</td></tr>" );

	    buf.Append( "<tr><td>Received files</td><td>&nbsp;:&nbsp;</td><td>" );
	    buf.Append( TypeConv.toString( receivedFiles ) );
	    buf.Append( "</td></tr>" );

	    buf.Append( "</table>" );
	    buf.Append( "<hr>" );

	    buf.Append( "<br>" );
	    buf.Append( "<form name=\"messages\" action=\"/removefiletransfer\" method=\"POST\" onSubmit=\"return isValid()\">" );

	    buf.Append( "<input type=\"hidden\" name=\"tpl\" value=\"imfiletransfer\">" );


	    buf.Append( "<table border=\"1\" cellpadding=\"1\" cellspacing=\"0\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">" );

	    buf.Append( "<tr bgcolor=\"#eeeeee\">" );


	    buf.Append( "<td width=\"2%\"><input type=\"checkbox\" name=\"allrecvid\" onClick=\"javascript:markRecvSelected()\"></td>" );

	    // Each header link and arrow is computed against the current sort column and direction.
	    uploadParam = getURIParam("protocol",tpl, sort, order);
	    uploadSortOrder = getSortOrderImg( "protocol",sort,order );

	    buf.Append( "<td  width=\"3%\"><a href=\"" + TypeConv.toString( uploadParam ) + "\">&nbsp;IM" + TypeConv.toString( uploadSortOrder ) + "</a></td>" );

	    uploadParam = getURIParam("upload",tpl, sort, order);
	    uploadSortOrder = getSortOrderImg("upload",sort,order);

	    buf.Append( "<td width=\"10%\"><a href=\"" + TypeConv.toString( uploadParam ) + "\">&nbsp;Upload/<br>Download" + TypeConv.toString( uploadSortOrder ) + "</a></td>" );

	    uploadParam = getURIParam("from",tpl, sort, order);
	    uploadSortOrder = getSortOrderImg("from",sort,order);

	    buf.Append( "<td  width=\"18%\"><a href=\"" + TypeConv.toString( uploadParam ) + "\">&nbsp;From" + TypeConv.toString( uploadSortOrder ) + "</a></td>" );

	    uploadParam = getURIParam("to",tpl, sort, order);
	    uploadSortOrder = getSortOrderImg("to",sort,order);

	    buf.Append( "<td width=\"18%\"><a href=\"" + TypeConv.toString( uploadParam ) + "\">&nbsp;To" + TypeConv.toString( uploadSortOrder ) + "</a></td>" );

	    uploadParam = getURIParam("file",tpl, sort, order);
	    uploadSortOrder = getSortOrderImg("file",sort,order);

	    buf.Append( "<td width=\"30%\"><a href=\"" + TypeConv.toString( uploadParam ) + "\">&nbsp;File" + TypeConv.toString( uploadSortOrder ) + "</a></td>" );

	    uploadParam = getURIParam("time",tpl, sort, order);
	    uploadSortOrder = getSortOrderImg("time",sort,order);

	    buf.Append( "<td width=\"19%\"><a href=\"" + TypeConv.toString( uploadParam ) + "\">&nbsp;Time" + TypeConv.toString( uploadSortOrder ) + "</a></td>" );

	    buf.Append( "</tr>" );

	    for( int i = 0; i < fileTransfers.Length; i++ )
	    {
		DBFileTransfer fileTransfer = ( DBFileTransfer ) fileTransfers[i];

		// The type column shows U for an upload and D for anything else.
		string type = fileTransfer.isUpload() ? "U" : "D";

		// A user ID above zero turns the From or To name into a link to the user presence page.
		// Otherwise the name is plain text.
		int fromUserID = archive.getUserID( fileTransfer.getProtocol(), fileTransfer.getFrom() );

		int toUserID = archive.getUserID( fileTransfer.getProtocol(), fileTransfer.getTo() );

		string fromName = archive.getIDAndFriendlyName( fileTransfer.getProtocol(), fileTransfer.getFrom(), false, true );

		string toName = archive.getIDAndFriendlyName( fileTransfer.getProtocol(), fileTransfer.getTo(), false, true );

		// Rows for transfers that were not allowed are shaded pink.
		if( fileTransfer.isAllowed() )
		    buf.Append( "<tr>" );
		else
		    buf.Append( "<tr bgcolor=\"pink\">" );

		// The checkbox value is the transfer ID, posted as recvid to /removefiletransfer.
		buf.Append( "<td width=\"2%\"><input type=\"checkbox\" name=\"recvid\" value=\"" + TypeConv.toString( fileTransfer.getID() ) + "\"></td>" );

		buf.Append( "<td><img src=\"/webui/" + TypeConv.toString( fileTransfer.getProtocol() ) + ".gif\" border=\"0\"></td>" );

		buf.Append( "<td align=\"center\" width=\"8%\">" + TypeConv.toString( type ) + "</td>" );

		// Names and file names are HTML-encoded before they are written into the cell.
		if( fromUserID > 0 )
		    buf.Append( "<td><a href=\"/?tpl=userpresence&id=" + TypeConv.toString( fromUserID ) + "\">" + System.Net.WebUtility.HtmlEncode( TypeConv.toString( fromName ) ) + "</a></td>" );
		else
		    buf.Append( "<td>" + System.Net.WebUtility.HtmlEncode( TypeConv.toString( fromName ) ) + "</td>" );

		if( toUserID > 0 )
		    buf.Append( "<td><a href=\"/?tpl=userpresence&id=" + TypeConv.toString( toUserID ) + "\">" + System.Net.WebUtility.HtmlEncode( TypeConv.toString( toName ) ) + "</a></td>" );
		else
		    buf.Append( "<td>" + System.Net.WebUtility.HtmlEncode( TypeConv.toString( toName ) ) + "</td>" );

		buf.Append( "<td>" + System.Net.WebUtility.HtmlEncode( TypeConv.toString( fileTransfer.getFile() ) ) + "</td>" );

		// Times go through the time-offset component before they are formatted.
		buf.Append( "<td>" + TypeConv.toString( Helper.getFormattedDate( timeFormat, tf.getDate( fileTransfer.getTime() ) ) ) + "</td>" );

		buf.Append( "</tr>" );

	    }

	    buf.Append( "</table>" );
	    buf.Append( "<br><br>" );

	    buf.Append( "&nbsp;&nbsp;<input type=\"submit\" value=\"Remove Selected Transfers\" name=\"action\" onClick=\"removeMsgClicked();\">" );

	    buf.Append( "</form>" );
	}

	/// <summary>
	/// Adds the chosen column first and time second, both with the same direction. When sort is
	/// already time, time is simply added twice.
	/// </summary>
	private ChainedComparator getComparator( string sort, bool order )
	{
	    ChainedComparator comp = new DBFileTransferComparator();

	    comp.add( sort, order );

	    comp.add( "time", order );

	    return comp;
	}

	private string getURIParam(string curr, string tpl, string sort, bool order)
	{
	    // When curr is the active column the link flips its direction. For example, sort=time with
	    // order false gives a time link carrying order=True.
	    if( curr.Equals( sort ) )
		order = !order;
	    else if( sort.Equals( "protocol" ) )
		order = true;
	    else if( sort.Equals( "from" ) )
		order = true;
	    else if( sort.Equals( "to" ) )
		order = true;
	    else if( sort.Equals( "file" ) )
		order = true;
	    else if( sort.Equals( "directory" ) )
		order = true;
	    else if( sort.Equals( "time" ) )
		order = false;
	    else if( sort.Equals( "secure" ) )
		order = true;
	    else if( sort.Equals( "upload" ) )
		order = true;

	    // order is appended through bool.ToString, so it appears as True or False. tpl is
	    // URL-encoded; curr is inserted as given.
	    return "?tpl="+Helper.urlParamEncode(tpl)+"&sort="+curr+"&order="+order;
	}

	private string getSortOrderImg(string curr, string sort, bool order)
	{
	    // Only the active column gets an arrow: asc.gif when order is true and desc.gif when it is
	    // false.
	    if( !curr.Equals( sort ) )
	    {
		return "";
	    }
	    else
	    {
		return "&nbsp;" + "<img src=\"" + (order ? "/webui/asc.gif" : "/webui/desc.gif" ) + "\" border=0>";
	    }
	}
    } // class
} // namespace
