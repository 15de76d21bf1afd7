/*
 * Renders the file transfer log as an HTML page with summary counts and a sortable table whose
 * rows can be checked for removal. The sort key and direction come from the request, and when no
 * order is given a default is chosen for that key. Column headers link back to the same template
 * through getURIParam, which reverses the direction for the column already sorted, and
 * getSortOrderImg marks that column with an arrow. Checked rows are posted as recvid values to
 * /removefiletransfer.
 */
using System;
using System.Text;
using System.Web;

using System.Collections;

using dorsalin.db;
using dorsalin.util;
using HttpdConstants = dorsalin.httpd.Constants;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
    /**
     * Implements {@link dorsalin.httpd.HttpdURIHandler} interface to
     * handle request for rendering file transfer log.
     */
    public class FiletransferPage : BasePage
    {
        /**
         * {@inheritDoc}
         * @see dorsalin.httpd.HttpdURIHandler#handle(java.lang.String,
         * java.lang.String, java.lang.String, java.util.Hashtable,
         * dorsalin.net.Connection)
         */
        public override void processRequest( IMArchiveDB db, String uri,
                                             String request, String user,
                                             Hashtable param, StringBuilder buf )
        {

            db.getDB().setLocalEncoding(true);
            
            ConfigurationMap config = new ConfigurationMap( param );
            // tpl is written back into every column link, so the sort links reload this same page.
            String tpl = config.get( "tpl" ).getString();
            String sort = config.get( "sort", "time" ).getString();
            // Default direction when the request has no order: true for every listed key except
            // time, which keeps false. A key not listed here, such as timeTaken, also keeps false.
            bool order = false;
            if ( !config.isExists( "order" ) )
            {
                if ( sort.Equals( "protocol" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "from" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "to" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "file" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "directory" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "time" ) )
                {
                    order = false;
                }
                else if ( sort.Equals( "secure" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "upload" ) )
                {
                    order = true;
                }
            }
            else
            {
                // An explicit order parameter always overrides the per-key default.
                order = config.get( "order" ).getBoolean();
            }

            bool lklite = config.get( "lklite" ).getBoolean();
            String timeFormat = "MMM d, h:mm tt yyyy";


            // Every transfer is read and sorted in memory; getComparator adds time as a secondary
            // key.
            DBFileTransfer[] scrs = db.getFileTransfers();
            Array.Sort( scrs, getComparator( sort, order ) );

            TimeOffset timeOffset = ( TimeOffset )ComponentRegistry.get( "time-offset" );

            int uploadCnt = 0;
            int uploadSecureCnt = 0;
            int downloadCnt = 0;
            int downloadSecureCnt = 0;

            // In limited mode the sorted list is replaced by an empty array, so all four counts
            // are 0 and the table has only its header row.
            if ( lklite )
            {
                scrs = new DBFileTransfer[ 0 ];
            }

            // Each transfer counts as either an upload or a download; each secure count is a
            // subset of its direction's count.
            for ( int i = 0; i < scrs.Length; i++ )
            {
                DBFileTransfer scr = scrs[ i ];
                if ( scr.isUpload() )
                {
                    uploadCnt += 1;
                    if ( scr.isSecure() )
                    {
                        uploadSecureCnt += 1;
                    }
                }
                else
                {
                    downloadCnt += 1;
                    if ( scr.isSecure() )
                    {
                        downloadSecureCnt += 1;
                    }
                }
            }

            buf.Append( "<table cellpadding=2>" );
            buf.Append( "<tr><td colspan=3><font class=\"heading\">File Transfer</font></td></tr>" );
            buf.Append( "<tr>" +
                                "<td>Secure File Upload</td>" +
                                "<td>&nbsp;:&nbsp;</td>" +
                                "<td>" + TypeConv.toString( uploadSecureCnt ) 
                                + "</td>" + 
                            "</tr>" );
            buf.Append( "<tr>" +
                                "<td>File Upload</td>" +
                                "<td>&nbsp;:&nbsp;</td>" +
                                "<td>" + TypeConv.toString( uploadCnt ) 
                                + "</td>" + 
                            "</tr>" );
            buf.Append( "<tr>" +
                                "<td>Secure File Download</td>" +
                                "<td>&nbsp;:&nbsp;</td>" + 
                                "<td>" + TypeConv.toString( downloadSecureCnt ) 
                                + "</td>" + 
                            "</tr>" );
            buf.Append( "<tr>" +
                                "<td>Received Download</td>" +
                                "<td>&nbsp;:&nbsp;</td>" +
                                "<td>" + TypeConv.toString( downloadCnt ) 
                                + "</td>" +
                        "</tr>" );
            buf.Append( "</table>" );
            buf.Append( "<hr>" );
            buf.Append( "<br>" );

            // The form posts to the removal handler, and a false result from isValid() on submit
            // stops the post.
            buf.Append( "<form name=\"messages\" action=\"/removefiletransfer\" method=\"POST\" onSubmit=\"return isValid()\">" );

            buf.Append( "<table border=\"1\" cellpadding=\"1\" cellspacing=\"0\" width=\"100%\" bordercolor=\"lightgrey\" align=\"center\">" );
            buf.Append( "<tr bgcolor=\"#eeeeee\">" );
            // The header checkbox calls markRecvSelected(), which acts on the recvid boxes in the
            // rows.
            buf.Append( "<td width=\"2%\"><input type=\"checkbox\" name=\"allrecvid\" onClick=\"javascript:markRecvSelected()\"></td>" );
            String url;
            String img;
            // For each column, the link comes from getURIParam and the arrow from getSortOrderImg
            // for that column's key; only the column equal to sort gets an arrow.
            url = getURIParam( "secure", tpl, sort, order );
            img = getSortOrderImg( "secure", sort, order );
            buf.Append( "<td width=\"8%\"><a href=\"" + TypeConv.toString( url )
                        + "\">" + "&nbsp;Secure" + TypeConv.toString( img )
                        + "</a></td>" );
            url = getURIParam( "upload", tpl, sort, order );
            img = getSortOrderImg( "upload", sort, order );
            buf.Append( "<td width=\"8%\"><a href=\"" + TypeConv.toString( url )
                        + "\">" + "&nbsp;Upload/<br>Download"
                        + TypeConv.toString( img ) + "</a></td>" );
            url = getURIParam( "from", tpl, sort, order );
            img = getSortOrderImg( "from", sort, order );
            buf.Append( "<td  width=\"12%\"><a href=\"" + TypeConv.toString( url )
                        + "\">" + "&nbsp;User" + TypeConv.toString( img )
                        + "</a></td>" );
            url = getURIParam( "directory", tpl, sort, order );
            img = getSortOrderImg( "directory", sort, order );
            buf.Append( "<td width=\"17%\"><a href=\"" + TypeConv.toString( url )
                        + "\">" + "&nbsp;Directory" + TypeConv.toString( img )
                        + "</a></td>" );
            url = getURIParam( "file", tpl, sort, order );
            img = getSortOrderImg( "file", sort, order );
            buf.Append( "<td width=\"25%\"><a href=\"" + TypeConv.toString( url )
                        + "\">" + "&nbsp;File" + TypeConv.toString( img )
                        + "</a></td>" );
            url = getURIParam( "time", tpl, sort, order );
            img = getSortOrderImg( "time", sort, order );
            buf.Append( "<td width=\"20%\"><a href=\"" + TypeConv.toString( url )
                        + "\">" + "&nbsp;Time" + TypeConv.toString( img )
                        + "</a></td>" );
            // timeTaken has no entry in the default-direction chains, so a first click on it uses
            // the direction set from the current sort key.
            url = getURIParam( "timeTaken", tpl, sort, order );
            img = getSortOrderImg( "timeTaken", sort, order );
            buf.Append( "<td width=\"8%\"><a href=\"" + TypeConv.toString( url )
                        + "\">" + "&nbsp;Time taken" + TypeConv.toString( img ) +
                        "</a></td>" );
            buf.Append( "</tr>" );

            for ( int i = 0; i < scrs.Length; i++ )
            {
                DBFileTransfer scr = scrs[ i ];
                String security = scr.isSecure() ? "secure" : "insecure";
                String direction = scr.isUpload() ? "U" : "D";

                buf.Append( "<tr>" );
                // The checkbox value is the transfer id, so the removal handler receives one
                // recvid for each checked row.
                buf.Append( "<td width=\"2%\"><input type=\"checkbox\" name=\"recvid\" value=\"" + TypeConv.toString( scr.getID() ) + "\"></td>" );
                // The image file is secure.gif or insecure.gif, chosen by the transfer's secure
                // flag.
                buf.Append( "<td align=\"center\" width=\"8%\"><img src=\"/webui/" + TypeConv.toString( security )
                            + ".gif\" border=\"0\"></td>" );
                buf.Append( "<td align=\"center\" width=\"8%\">" + TypeConv.toString( direction ) + "</td>" );
                // User, directory and file names are HTML-encoded, so markup in them appears as
                // text.
                buf.Append( "<td width=\"12%\">&nbsp;" + HttpUtility.HtmlEncode( TypeConv.toString( scr.getFrom() ) ) + "</td>" );
                buf.Append( "<td width=\"17%\">&nbsp;" + HttpUtility.HtmlEncode( TypeConv.toString( scr.getDirectory() ) ) + "</td>" );
                buf.Append( "<td width=\"25%\">&nbsp;" + HttpUtility.HtmlEncode( TypeConv.toString( scr.getFile() ) ) + "</td>" );
                // The stored time is shifted through timeOffset before formatting, for example as
                // "Mar 4, 3:07 PM 2005" in this format.
                buf.Append( "<td width=\"20%\">&nbsp;" + TypeConv.toString( Helper.getFormattedDate(
                                                                                   timeFormat,
                                                                                   timeOffset.getDate( scr.getTime() ) ) )
                            + "</td>" );
                buf.Append( "<td width=\"8%\">&nbsp;" + TypeConv.toString( scr.getTimeTaken() ) + "</td>" );
                buf.Append( "</tr>" );
            }
            buf.Append( "</table>" );
            buf.Append( "<br><br>" );
            buf.Append( "&nbsp;&nbsp;<input type=\"submit\" value=\"Remove Selected Transfers\" name=\"action\" onClick=\"removeMsgClicked();\">" );
            buf.Append( "</form>" );
        }

        /// <summary>
        /// Orders by the chosen key and then by time in the same direction to break ties. Example:
        /// sort=from with order=true groups transfers by user, with each user's transfers ordered
        /// by time in that direction.
        /// </summary>
        private ChainedComparator getComparator( String sort, bool order )
        {
            ChainedComparator comp = new DBFileTransferComparator();
            comp.add( sort, order );
            comp.add( "time", order );
            return comp;
        }

        /// <summary>
        /// Builds the relative link for a column header. A click on the column already sorted
        /// reverses its direction; for any other column the chain below sets the direction from the
        /// key currently sorted on.
        /// </summary>
        private String getURIParam( String curr, String tpl, String sort,
                                    bool order )
        {
            if ( curr.Equals( sort ) )
            {
                order = !order;
            }
            else
            {
                if ( sort.Equals( "protocol" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "from" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "to" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "file" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "directory" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "time" ) )
                {
                    order = false;
                }
                else if ( sort.Equals( "secure" ) )
                {
                    order = true;
                }
                else if ( sort.Equals( "upload" ) )
                {
                    order = true;
                }
            }
            // bool concatenates as "True" or "False", and tpl is URL-encoded while curr is not.
            // Example: tpl=ft, sort=time, order=false and curr=time give
            // "?tpl=ft&sort=time&order=True".
            return "?tpl=" + HttpUtility.UrlEncode( tpl ) + "&sort=" + curr + "&order=" + order;
        }

        /// <summary>
        /// Returns an arrow image only for the sorted column: true shows asc.gif and false shows
        /// desc.gif. Every other column gets an empty string.
        /// </summary>
        private String getSortOrderImg( String curr, String sort, bool order )
        {
            return curr.Equals( sort ) ? "&nbsp;<img src=\""
                                         + ( order ? "/webui/asc.gif" :
                                             "/webui/desc.gif" )
                                         + "\" border=0>" : "";
        }
    }
}
