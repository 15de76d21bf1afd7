/*
 * Renders one archived conversation as HTML into the response buffer. It looks up the conversation
 * by the id request parameter, resolves display names and presence ids for both participants, and
 * fetches the conversation's messages. The message list is emptied when the ACL check fails or the
 * lklite flag is set, so the summary counts and the body then show zero messages. Output is built
 * in two passes: message rows go into a separate buffer while date headers are collected, so that
 * the date index can be written ahead of the messages on the final page.
 */
using System;
using System.Text;
using System.Web;

using System.Collections;

using dorsalin.db;
using dorsalin.util;
using dorsalin.framework;
using dorsalin.proxy;
using dorsalin.proxy.archive;

namespace dorsalin.httpd.ui
{
    /**
     * Implementation of {@link dorsalin.httpd.HttpdURIHandler}
     * interface to handle request for rendering a single
     * archived conversation.
     */
    public class ConversationPage : BasePage
    {
        public override void processRequest( IMArchiveDB db, String uri,
                                             String request, String user,
                                             Hashtable param, StringBuilder buf )
        {

            // Switches the database layer to local encoding before any read in this request; every
            // page handler in this document takes this step first.
            db.getDB().setLocalEncoding(true);

            ConfigurationMap config = new ConfigurationMap( param );

            // The same number is used for the database lookups and for the recvid value of the
            // remove link below.
            int id = TypeConv.toInt( ( String )param[ "id" ] );
            DBConversation conv = db.getConversation( id );
            MsgArchive archive = LookupCapability.cArchive();
            String protocol = conv.getProtocol();
            String from = conv.getFrom();
            String to = conv.getTo();

            // Maps each participant's raw id to a display name, so getName can label every message
            // by its sender; a sender missing from this map is shown by raw id.
            Hashtable names = new Hashtable();
            // These calls pass false for both flags, while the participant line below passes true
            // as the last argument, so the labels on messages and the participant line come from
            // different calls.
            String fromName = archive.getIDAndFriendlyName( protocol, from, false, false );
            String toName = archive.getIDAndFriendlyName( protocol, to, false, false );
            names[ from ] = fromName;
            names[ to ] = toName;

            // Messages are fetched before the access check; if aclFilter rejects this user for
            // this conversation, they are replaced by an empty array, so the page still shows
            // heading and participants but no message rows.
            DBMessage[] msgs = db.getMessages( id );
            if ( !aclFilter( user, conv ) )
            {
                msgs = new DBMessage[ 0 ];
            }

            // HeaderPage writes this key into its param table as "True" or "False" from the
            // license check; when it is true, no messages are listed.
            bool lklite = Helper.toBoolean( ( String )param[ "lklite" ] );
            if ( lklite )
            {
                msgs = new DBMessage[ 0 ];
            }

            // Converts stored message times into the DateTime values that are displayed; the
            // object is fetched from the registry by name and cast.
            TimeOffset timeOffset = ( TimeOffset )ComponentRegistry.get( "time-offset" );

            // Counts secure messages for the summary table; when the array has been emptied above,
            // both counts are 0.
            int msgCnt = msgs.Length;
            int secureCnt = 0;
            for ( int i = 0; i < msgCnt; i++ )
            {
                if ( msgs[ i ].isSecure() )
                {
                    secureCnt += 1;
                }
            }

            String timeFormat = "h:mm tt";
            String dateFormat = "MMM d, yyyy";
            // -1 is never a DateTime.Day value (1 to 31), so the first message always opens a date
            // header.
            int lastDay = -1;
            ArrayList dates = new ArrayList();

            // A presence id of 0 makes href return the plain name without a link.
            int fromPresence = archive.getPresenceID( protocol, from );
            int toPresence = archive.getPresenceID( protocol, to );

            buf.Append( "<a href=\"/\"><img src=\"/webui/" + TypeConv.toString( protocol )
                        + ".gif\" border=0>&nbsp;<font class=\"heading\">Conversation</font></a><br>" );
            buf.Append( "<table cellpadding=\"1\" cellspacing=\"1\">" );
            // Names are HTML-encoded before href wraps them, so markup in a name is shown as text
            // inside the link.
            buf.Append( "<tr><td>Participants</td><td>:</td><td>" +
                        TypeConv.toString( href( HttpUtility.HtmlEncode( archive.getIDAndFriendlyName( protocol, from, false, true ) ), fromPresence )
                                           + ", " +
                                           href( HttpUtility.HtmlEncode( archive.getIDAndFriendlyName( protocol, to, false, true ) ), toPresence ) )
                        + "</td></tr>" );
            buf.Append( "<tr><td>Archived Messages</td><td>:</td><td>" + TypeConv.toString( msgCnt )
                        + "</td></tr>" );
            buf.Append( "<tr><td>Secure Archived Messages</td><td>:</td><td>" + TypeConv.toString( secureCnt )
                        + "</td></tr>" );
            buf.Append( "</table>" );
            buf.Append( "<br>" );
            // The remove link carries the conversation id as recvid; its onClick returns
            // confirmRemove(), and a false result stops the browser from following the link.
            buf.Append( "<table><tr><td>" +
                        TypeConv.toString( removebtn( "Remove conversation", "/removeconv?recvid=" + id ) ) +
                        "</td></tr></table>" );
            buf.Append( "<hr>" );

            StringBuilder msgBuf = new StringBuilder();
            // For each message this writes a sender row, anchored by the message id and carrying a
            // lock image when secure, then an indented row with the HTML-encoded body.
            for ( int i = 0; i < msgs.Length; i++ )
            {
                DBMessage msg = msgs[ i ];
                DateTime date = timeOffset.getDate( msg.getTime() );
                String time = Helper.getFormattedDate( timeFormat, date );
                int day = date.Day;
                // Only the day of the month is compared with the previous message. Example:
                // messages on the 3rd, 3rd and 4th give two headers, dt0 before the first message
                // and dt1 before the third.
                if ( day != lastDay )
                {
                    String dateStr = Helper.getFormattedDate( dateFormat, date );
                    // anchor equals the index the date receives in dates, so the index list
                    // written later can link to #dt0, #dt1 and so on in the same order.
                    int anchor = dates.Count;
                    dates.Add( dateStr );
                    msgBuf.Append( "<tr><td><a name=\"dt" + anchor + "\"/><b><i>Date&nbsp;:&nbsp;"
                                   + dateStr + "</i></b></td></tr>" );
                    lastDay = day;
                }
                msgBuf.Append( "<tr>" );
                msgBuf.Append( "<td bgcolor=\"beige\"><a name=\"" + msg.getID() + "\"/>"
                               + HttpUtility.HtmlEncode( getName( names, msg.getSender() ) ) + "&nbsp;(" + time + ")" );
                if ( msg.isSecure() )
                {
                    msgBuf.Append( "&nbsp;&nbsp;<img src=\"/webui/secure.gif\" border=0>" );
                }
                msgBuf.Append( "</td></tr>" );
                msgBuf.Append( "<tr><td><table><tr><td>&nbsp;&nbsp;</td><td>" + HttpUtility.HtmlEncode( msg.getMessage() )
                               + "</td></tr></table></td></tr>" );
            }

            // The date index is appended to the page before the message table, although it was
            // built during the message loop; this is why msgBuf was kept apart from buf.
            int dateCnt = dates.Count;
            buf.Append( "<table cellpadding=\"1\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">" );
            for ( int i = 0; i < dateCnt; i++ )
            {
                String dateStr = ( String )dates[ i ];
                buf.Append( "<tr><td><a href=\"#dt" + TypeConv.toString( i ) + "\">"
                            + TypeConv.toString( dateStr ) + "</a></td></tr>" );
            }
            buf.Append( "</table>" );
            buf.Append( "<br>" );
            buf.Append( "<table cellpadding=\"1\" cellspacing=\"1\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">" );
            buf.Append( TypeConv.toString( msgBuf.ToString() ) );
            buf.Append( "</table>" );
        }

        /// <summary>
        /// Builds an image-framed button as a small table. text and link are inserted without
        /// encoding, and the onClick returns confirmRemove(), so a false result cancels the
        /// navigation.
        /// </summary>
        private String removebtn( String text, String link )
        {
            StringBuilder btn = new StringBuilder();
            btn.Append( "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\">" );
            btn.Append( "<tr>" );
            btn.Append( "<td width=\"5\" height=\"20\"><img src=\"./webui/button_left_side_5x20.gif\"></td>" );
            btn.Append( "<td background=\"./webui/button_center_fill_1x20.gif\">&#160;" );
            btn.Append( "<a href=" + link + " class=\"button_link\" onClick=\"return confirmRemove()\">"
                        + text + "</a>" );
            btn.Append( "&#160;</td>" );
            btn.Append( "<td width=\"5\" height=\"20\"><img src=\"./webui/button_right_side_5x20.gif\"></td>" );
            btn.Append( "<td width=\"5\" height=\"20\"><img width=\"5\" height=\"10\" src=\"./webui/blank.gif\"></td>" );
            btn.Append( "</tr>" );
            btn.Append( "</table>" );
            return btn.ToString();
        }

        /// <summary>
        /// Wraps name in a link to the userpresence template for this presence id; an id of 0
        /// returns the name unchanged.
        /// </summary>
        private String href( String name, int id )
        {
            if ( id == 0 )
            {
                return name;
            }
            return "<a href=\"/?tpl=userpresence&id=" + id + "\">" + name + "</a>";
        }

        /// <summary>
        /// Returns the mapped display name for s, or s itself when the map holds no entry for it.
        /// </summary>
        private String getName( Hashtable map, String s )
        {
            String name = ( String )map[ s ];
            if ( name != null )
            {
                return name;
            }
            return s;
        }
    }
}
