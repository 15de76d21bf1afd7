/*
 * Handles the protocol-enabling form. It reads the aim, msn and yim flags from the request, each
 * defaulting to false, and when at least one is true writes all three to their feature configs
 * from the component registry. Every call ends by throwing a RedirectException to the protocol
 * admin page, so the handler never returns normally.
 */
using System;
using System.Collections;

using dorsalin.db;
using dorsalin.framework;
using dorsalin.httpd;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.util;
using dorsalin.log;

namespace dorsalin.httpd.ui
{
    /**
     * Implements {@link dorsalin.httpd.HttpdURIHandler} interface to
     * handle request for enabling IM protocols.
     */
    public class EnableProtocols : LogCapability, HttpdURIHandler, Redirectable
    {
        /**
         * {@inheritDoc}
         * @see dorsalin.httpd.HttpdURIHandler#handle(java.lang.String,
         * java.lang.String, java.lang.String, java.util.Hashtable,
         * dorsalin.net.Connection)
         */
        public void processRequest( String uri, String request, String user,
                                    Hashtable param, Connection output )
        {
            ConfigurationMap config = new ConfigurationMap( param );
            bool enableaim = config.get( "aim", "false" ).getBoolean();
            bool enablemsn = config.get( "msn", "false" ).getBoolean();
            bool enableyim = config.get( "yim", "false" ).getBoolean();
            // When all three flags are false nothing is written, so a submission with every box
            // unchecked leaves the current settings as they are; otherwise each unchecked protocol
            // is disabled.
            if ( enableaim || enablemsn || enableyim )
            {
                DBFeatureConfig aimCfg = ( DBFeatureConfig )ComponentRegistry.get( "aimallow-config" );
                DBFeatureConfig yimCfg = ( DBFeatureConfig )ComponentRegistry.get( "yimallow-config" );
                DBFeatureConfig msnCfg = ( DBFeatureConfig )ComponentRegistry.get( "msnallow-config" );
                aimCfg.setEnabled( enableaim );
                msnCfg.setEnabled( enablemsn );
                yimCfg.setEnabled( enableyim );
            }
            throw new RedirectException( "/?tpl=admin_protocols" );
        }
    }
}
