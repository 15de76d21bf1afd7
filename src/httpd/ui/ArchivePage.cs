using System;
using System.Collections;
using System.Net;
using System.Text;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.proxy;
using dorsalin.proxy.archive;
using dorsalin.util;

namespace dorsalin.httpd.ui
{
    /// <summary>
    /// The list of archived IM conversations the user may see, sortable by column, with a form that
    /// removes the selected ones. Embedded in the user presence page with "protocol" and "userid"
    /// set, it lists only that account's conversations.
    /// </summary>
    public class ArchivePage : BasePage
    {
	private static string[] SORT_FIELDS = { "protocol", "from", "to", "messageCount",
						"secureMessageCount", "startTime", "endTime" };

	public override void processRequest( IMArchiveDB db, string uri, string request, string user, Hashtable param, StringBuilder buf )
	{
	    db.getDB().setLocalEncoding( true );

	    ConfigurationMap conf = new ConfigurationMap( param );

	    string tpl = conf.get( "tpl", "archive" ).getString();
	    string sort = conf.get( "sort", "endTime" ).getString();
	    // A sort field of the page that embeds this one is not a conversation field.
	    if( Array.IndexOf( SORT_FIELDS, sort ) < 0 )
		sort = "endTime";

	    bool order = conf.isExists( "order" ) ? conf.get( "order" ).getBoolean() : defaultOrder( sort );

	    bool lklite = conf.get( "lklite", "false" ).getBoolean();

	    string protocol = conf.get( "protocol", "" ).getString();
	    string userid = conf.get( "userid", "" ).getString();
	    string idParam = conf.isExists( "id" ) ? "&id=" + Helper.urlParamEncode( conf.get( "id" ).getString() ) : "";

	    const string timeFormat = "MMM d, h:mm tt yyyy";

	    DBConversation[] convs = aclFilter( user, db.getConversations() );
	    if( userid.Length > 0 )
	    {
		ArrayList list = new ArrayList();
		for( int i = 0; i < convs.Length; i++ )
		{
		    if( convs[i].getProtocol().Equals( protocol )
			&& ( convs[i].getFrom().Equals( userid ) || convs[i].getTo().Equals( userid ) ) )
			list.Add( convs[i] );
		}
		convs = ( DBConversation[] )list.ToArray( typeof( DBConversation ) );
	    }
	    if( lklite )
	    {
		convs = new DBConversation[0];
	    }

	    int msgs = 0;
	    int secmsgs = 0;
	    for( int i = 0; i < convs.Length; i++ )
	    {
		msgs += convs[i].getMessageCount();
		secmsgs += convs[i].getSecureMessageCount();
	    }

	    Array.Sort( convs, getComparator( sort, order ) );

	    TimeOffset tf = cTimeOffset();
	    MsgArchive archive = LookupCapability.cArchive();

	    buf.Append( "<table cellpadding=2>" );
	    buf.Append( "<tr><td colspan=3><font class=\"heading\">IM Conversations</font></td></tr>" );
	    buf.Append( "<tr><td>Conversations</td><td>&nbsp;:&nbsp;</td><td>" + TypeConv.toString( convs.Length ) + "</td></tr>" );
	    buf.Append( "<tr><td>Messages</td><td>&nbsp;:&nbsp;</td><td>" + TypeConv.toString( msgs ) + "</td></tr>" );
	    buf.Append( "<tr><td>Secure Messages</td><td>&nbsp;:&nbsp;</td><td>" + TypeConv.toString( secmsgs ) + "</td></tr>" );
	    buf.Append( "</table>" );
	    buf.Append( "<hr>" );
	    buf.Append( "<br>" );

	    buf.Append( "<form name=\"messages\" action=\"/removeconv\" method=\"POST\" onSubmit=\"return isValid()\">" );
	    buf.Append( "<input type=\"hidden\" name=\"tpl\" value=\"archive\">" );
	    buf.Append( "<table border=\"1\" cellpadding=\"1\" cellspacing=\"0\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">" );
	    buf.Append( "<tr bgcolor=\"#eeeeee\">" );
	    buf.Append( "<td width=\"2%\"><input type=\"checkbox\" name=\"allrecvid\" onClick=\"javascript:markRecvSelected()\"></td>" );
	    appendHeader( buf, "protocol", "IM", "3%", tpl, idParam, sort, order );
	    appendHeader( buf, "from", "From", "22%", tpl, idParam, sort, order );
	    appendHeader( buf, "to", "To", "22%", tpl, idParam, sort, order );
	    appendHeader( buf, "messageCount", "Messages", "8%", tpl, idParam, sort, order );
	    appendHeader( buf, "secureMessageCount", "Secure", "7%", tpl, idParam, sort, order );
	    appendHeader( buf, "startTime", "Started", "18%", tpl, idParam, sort, order );
	    appendHeader( buf, "endTime", "Last message", "18%", tpl, idParam, sort, order );
	    buf.Append( "</tr>" );

	    for( int i = 0; i < convs.Length; i++ )
	    {
		DBConversation conv = convs[i];
		string link = "/?tpl=conversation&id=" + conv.getID();

		buf.Append( "<tr>" );
		buf.Append( "<td width=\"2%\"><input type=\"checkbox\" name=\"recvid\" value=\"" + TypeConv.toString( conv.getID() ) + "\"></td>" );
		buf.Append( "<td><img src=\"/webui/" + WebUtility.HtmlEncode( TypeConv.toString( conv.getProtocol() ) ) + ".gif\" border=\"0\"></td>" );
		buf.Append( "<td>" + participant( archive, conv.getProtocol(), conv.getFrom() ) + "</td>" );
		buf.Append( "<td>" + participant( archive, conv.getProtocol(), conv.getTo() ) + "</td>" );
		buf.Append( "<td><a href=\"" + link + "\">" + TypeConv.toString( conv.getMessageCount() ) + "</a></td>" );
		buf.Append( "<td>" + TypeConv.toString( conv.getSecureMessageCount() ) + "</td>" );
		buf.Append( "<td>" + TypeConv.toString( Helper.getFormattedDate( timeFormat, tf.getDate( conv.getStartTime() ) ) ) + "</td>" );
		buf.Append( "<td><a href=\"" + link + "\">" + TypeConv.toString( Helper.getFormattedDate( timeFormat, tf.getDate( conv.getEndTime() ) ) ) + "</a></td>" );
		buf.Append( "</tr>" );
	    }

	    buf.Append( "</table>" );
	    buf.Append( "<br><br>" );
	    buf.Append( "&nbsp;&nbsp;<input type=\"submit\" value=\"Remove Selected Conversations\" name=\"action\" onClick=\"removeMsgClicked();\">" );
	    buf.Append( "</form>" );
	}

	/// <summary>
	/// The account's friendly name, linked to its presence page when one is known.
	/// </summary>
	private string participant( MsgArchive archive, string protocol, string userid )
	{
	    string name = WebUtility.HtmlEncode( TypeConv.toString( archive.getIDAndFriendlyName( protocol, userid, false, true ) ) );
	    int presenceId = archive.getPresenceID( protocol, userid );
	    if( presenceId > 0 )
		return "<a href=\"/?tpl=userpresence&id=" + presenceId + "\">" + name + "</a>";
	    return name;
	}

	private void appendHeader( StringBuilder buf, string field, string title, string width,
				   string tpl, string idParam, string sort, bool order )
	{
	    buf.Append( "<td width=\"" + width + "\"><a href=\"" + TypeConv.toString( getURIParam( field, tpl, idParam, sort, order ) ) + "\">&nbsp;"
			+ title + TypeConv.toString( getSortOrderImg( field, sort, order ) ) + "</a></td>" );
	}

	// Names and protocols sort ascending first, counts and times newest or largest first.
	private bool defaultOrder( string sort )
	{
	    return sort.Equals( "protocol" ) || sort.Equals( "from" ) || sort.Equals( "to" );
	}

	private ChainedComparator getComparator( string sort, bool order )
	{
	    ChainedComparator comp = new DBConversationComparator();
	    comp.add( sort, order );
	    comp.add( "endTime", false );
	    return comp;
	}

	private string getURIParam( string curr, string tpl, string idParam, string sort, bool order )
	{
	    order = curr.Equals( sort ) ? !order : defaultOrder( curr );
	    return "?tpl=" + Helper.urlParamEncode( tpl ) + idParam + "&sort=" + curr + "&order=" + order;
	}

	private string getSortOrderImg( string curr, string sort, bool order )
	{
	    if( !curr.Equals( sort ) )
		return "";
	    return "&nbsp;" + "<img src=\"" + ( order ? "/webui/asc.gif" : "/webui/desc.gif" ) + "\" border=0>";
	}
    } // class
} // namespace
