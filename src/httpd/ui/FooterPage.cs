using System;
using System.Text;

using System.Collections;

using dorsalin.db;
using dorsalin.util;
using HttpdConstants = dorsalin.httpd.Constants;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
    /**
     * Implementation of {@link dorsalin.httpd.HttpdURIHandler}
     * interface to handle request for rendering
     * webui footer.
     */
    public class FooterPage : BasePage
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

            buf.Append( "<table width=\"90%\" border=\"0\" cellspacing=\"0\" cellpadding=\"0\">" );
            buf.Append( "<tr>" );
            buf.Append( "<td align=\"right\" valign=\"bottom\">" );
            buf.Append( "<font size=\"-1\">Software Version&nbsp;&nbsp;" +
                        TypeConv.toString( ComponentRegistry.getVersion() ) +
                        ". Copyright &copy; 2005 evleVel Inc. and its licensors. All rights reserved.</font>" );
            buf.Append( "</td>" );
            buf.Append( "</tr>" );
            buf.Append( "</table>" );
            // This closes the cell, row and table that HeaderPage leaves open at its end, so both
            // pages must keep their tags paired.
            buf.Append( "</td></tr></table>" );
            buf.Append( "</body></html>" );
        }
    }
}
