/*
 * Serializes the security policy stored in the database as XML into the response buffer:
 * PolicyImportExport builds a Configuration from the database, and toXML appends it.
 */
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
     * interface to handle request for rendering securitypolicy.
     */
    public class ExportPolicyPage : BasePage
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
            
            // The exporter reads through db after local encoding was switched on above, so that
            // step must stay first.
            PolicyImportExport exporter = new PolicyImportExport();
            Configuration exportPolicy = exporter.export( db );
            exportPolicy.toXML( buf, false );
        }
    }
}
