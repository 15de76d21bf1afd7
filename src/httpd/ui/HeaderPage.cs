/*
 * Writes the opening part of every web UI page: the head with title, stylesheet and script, then a
 * banner with license and upgrade notices, and finally an open outer table cell that FooterPage
 * closes. It works out the license state from the request and the license key and stores it back
 * into param as lklite, for later handlers to read. For admin templates that edit user mappings,
 * it also embeds JavaScript arrays of friendly names for each protocol and of group names, with
 * handlers that fill and toggle the memberform controls from those arrays.
 */
using System;
using System.Text;

using System.Collections;

using dorsalin.db;
using dorsalin.util;
using HttpdConstants = dorsalin.httpd.Constants;
using dorsalin.framework;
using dorsalin.proxy;

namespace dorsalin.httpd.ui
{
    /**
     * Implementation of {@link dorsalin.httpd.HttpdURIHandler}
     * interface to handle request for rendering
     * webui header.
     */
    public class HeaderPage : BasePage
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

            bool lklite = false;
            bool lknew = false;

            // A license value in the request takes priority over the stored key; an empty key
            // marks the installation as new, which sets lknew.
            String licensekey = ( String )param[ "license" ];
            if ( licensekey == null )
            {
                licensekey = LicenseKey.get();
            }
            lknew = ( licensekey.Length == 0 );

            // A request lkok value is read only when isOK is true, so it can turn a passing
            // license check off but never turn a failing one on.
            bool lkok = LicenseKey.isOK();
            if ( lkok )
            {
                String lkokS = ( String )param[ "lkok" ];
                if ( lkokS != null )
                {
                    lkok = TypeConv.toBoolean( lkokS );
                }
            }

            // lklite is written back as "True" or "False", the string form of a C# bool, so any
            // handler reading the same param table sees the result.
            lklite = !lkok;
            param[ "lklite" ] = lklite + "";
            // Limited mode takes precedence over the evaluation notice, so at most one of the two
            // banners shows; lke still shows the license entry form in either case.
            if ( lklite )
            {
                lknew = false;
            }
            bool lke = lklite || lknew;

            // A present upgrade or mandatoryupgrade key, with any value, forces the notice, as do
            // the license key's own checks.
            bool upgrade = ( param[ "upgrade" ] != null || LicenseKey.isUpgradeAvailable() );
            bool mandatoryupgrade = ( param[ "mandatoryupgrade" ] != null ||
                                           LicenseKey.isMandatoryUpgrade() );

            // Example: with smtpenabled and ftpenabled both true, the title becomes "Secure and
            // Manage IM, Email, FTP".
            String titleName = "Secure and Manage IM";
            if ( config.get( "smtpenabled" ).getBoolean() )
            {
                titleName = titleName + ", Email";
            }
            if ( config.get( "ftpenabled" ).getBoolean() )
            {
                titleName = titleName + ", FTP";
            }

            String tpl = ( String )param[ "tpl" ];

            FriendlyName[] aols = null;
            FriendlyName[] msns = null;
            FriendlyName[] yahoos = null;

            // we only need friendlynamemap in those pages
            // which need to set mapping (management operation)
            bool needmap = ( tpl != null
                             && ( tpl.Equals( "admin_logging" )
                                  || tpl.Equals( "admin_groups" )
                                  || tpl.Equals( "admin_permission" )
                                  || tpl.Equals( "admin_securitypolicy" )
                                  || tpl.Equals( "admin_featurecontrol" )
                                  || tpl.Equals( "admin_periodicreport" )
                                  || tpl.Equals( "admin_userdir" )
                                  || tpl.Equals( "admin_useracl" ) )
                );
                          

            // Name maps are loaded only for the admin templates listed above; for every other page
            // aols, msns and yahoos stay null and are never read.
            if ( needmap )
            {
                // admin_userdir uses the candidate map and the other templates use the current
                // map; both are read as Hashtables keyed by protocol constant.
                Hashtable friendlyNameMap = ( tpl.Equals( "admin_userdir" ) ?
                                              LookupCapability.cArchive().getCandidateFriendlyNameMap() :
                                              LookupCapability.cArchive().getFriendlyNameMap() );

                aols = getFriendlyNames( friendlyNameMap, dorsalin.proxy.core.Constants.PROTO_AIM );
                msns = getFriendlyNames( friendlyNameMap, dorsalin.proxy.core.Constants.PROTO_MSN );
                yahoos = getFriendlyNames( friendlyNameMap, dorsalin.proxy.core.Constants.PROTO_YIM );
            }
            

            buf.Append( "<html><head><title>" + TypeConv.toString( titleName ) + "</title>" );
            buf.Append( "<link type=\"text/css\" rel=\"stylesheet\" href=\"/webui/master.css\">" );
            buf.Append( "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">" );
            buf.Append( "<script language=\"javascript\" src=\"/webui/master.js\"></script>" );

            if ( needmap )
            {
                buf.Append( "<script language=\"javascript\">" );

                // Each entry is a [name, userid] pair; both strings are JavaScript-string-encoded,
                // so quotes or backslashes in them stay inside the literal.
                buf.Append( "var msnAliasOpts = new Array(" );
                for ( int i = 0; i < msns.Length; i++ )
                {
                    buf.Append( TypeConv.toString( i > 0 ? "," : "" ) );
                    buf.Append( "new Array(\"" + System.Web.HttpUtility.JavaScriptStringEncode( TypeConv.toString( msns[ i ].getName() ) ) +
                                "\", \"" + System.Web.HttpUtility.JavaScriptStringEncode( TypeConv.toString( msns[ i ].getUserid() ) ) + "\")" );
                }
                buf.Append( ");" );

                buf.Append( "var yahooAliasOpts = new Array(" );
                for ( int j = 0; j < yahoos.Length; j++ )
                {
                    buf.Append( TypeConv.toString( j > 0 ? "," : "" ) );
                    buf.Append( "new Array(\"" + System.Web.HttpUtility.JavaScriptStringEncode( TypeConv.toString( yahoos[ j ].getName() ) ) +
                                "\", \"" + System.Web.HttpUtility.JavaScriptStringEncode( TypeConv.toString( yahoos[ j ].getUserid() ) ) + "\")" );
                }
                buf.Append( ");" );

                buf.Append( "var aolAliasOpts = new Array(" );
                for ( int k = 0; k < aols.Length; k++ )
                {
                    buf.Append( TypeConv.toString( k > 0 ? "," : "" ) );
                    buf.Append( "new Array(\"" + System.Web.HttpUtility.JavaScriptStringEncode( TypeConv.toString( aols[ k ].getName() ) ) +
                                "\", \"" + System.Web.HttpUtility.JavaScriptStringEncode( TypeConv.toString( aols[ k ].getUserid() ) ) + "\")" );
                }
                buf.Append( ");" );

                buf.Append( "var groupOpts = new Array(" );
                // Groups are sorted before output, and each group name serves as both label and
                // value.
                String[] groups = LookupCapability.cArchive().getGroups();
                Array.Sort( groups );
                for ( int m = 0; m < groups.Length; m++ )
                {
                    buf.Append( TypeConv.toString( m > 0 ? "," : "" ) );
                    buf.Append( "new Array(\"" + System.Web.HttpUtility.JavaScriptStringEncode( TypeConv.toString( groups[ m ] ) ) +
                                "\", \"" + System.Web.HttpUtility.JavaScriptStringEncode( TypeConv.toString( groups[ m ] ) ) + "\")" );
                }
                buf.Append( ");" );

                // define opts arr
                buf.Append( "var optArr = new Array(msnAliasOpts,aolAliasOpts,yahooAliasOpts,groupOpts);" );

                // used in member_edit page to determine the target select pulldown
                buf.Append( "function onProtocolChange() {" );
                // optArr is ordered MSN, AOL, Yahoo, groups, and the protocol select's
                // selectedIndex picks from it, so the option order in the member form must match;
                // index 3, the group list, is labelled without the id in parentheses.
                buf.Append( "var idx = document.memberform.protocol.selectedIndex;" );
                buf.Append( "opt = optArr[idx];" );
                // Setting the select's length resizes its option list to the chosen array before
                // the loop fills each option.
                buf.Append( "document.memberform.aliasparticipant.length = opt.length;" );
                buf.Append( "for ( var i = 0; i < opt.length; i++ ) {" );
                buf.Append(
                        "document.memberform.aliasparticipant.options[i].text  = (idx==3) ? opt[i][0] : (opt[i][0]+' ('+opt[i][1]+')');" );
                buf.Append( "document.memberform.aliasparticipant.options[i].value  = opt[i][1];" );
                buf.Append( "}" );
                buf.Append( "document.memberform.aliasparticipant.selectedIndex=0;" );
                buf.Append( "}" );

                // if selected, user has to choose between alias.
                buf.Append( "function onAliasChange() {" );
                // The first alias radio chooses between the alias pulldown and the free-text
                // participant field; exactly one of the two is enabled.
                buf.Append( "var val = document.memberform.alias[0].checked;" );
                buf.Append( "if (val) {" );
                buf.Append( "document.memberform.aliasparticipant.disabled = 0;" );
                buf.Append( "document.memberform.participant.disabled = 1;" );
                buf.Append( "} else {" );
                buf.Append( "document.memberform.aliasparticipant.disabled = 1;" );
                buf.Append( "document.memberform.participant.disabled = 0;" );
                buf.Append( "}" );
                buf.Append( "}" );

                // determine Acl is for all users or participant.
                buf.Append( "function onAllorParticipant() {" );
                // When the first allusers radio is checked, all three controls are disabled;
                // otherwise protocol and alias are enabled, while participant stays disabled.
                buf.Append( "var val = document.memberform.allusers[0].checked;" );
                buf.Append( "if (val) {" );
                buf.Append( "document.memberform.protocol.disabled = 1;" );
                buf.Append( "document.memberform.aliasparticipant.disabled = 1;" );
                buf.Append( "document.memberform.participant.disabled = 1;" );
                buf.Append( "} else {" );
                buf.Append( "document.memberform.protocol.disabled = 0;" );
                buf.Append( "document.memberform.aliasparticipant.disabled = 0;" );
                buf.Append( "document.memberform.participant.disabled = 1;" );
                buf.Append( "}" );
                buf.Append( "}" );

                // used in user_dir page to set the hidden field
                buf.Append( "function onCandidateAliasChange() {" );
                // Copies the chosen alias pair into the participant and participantname fields; an
                // index outside the current array clears both.
                buf.Append( "var pidx = document.memberform.protocol.selectedIndex;" );
                buf.Append( "var aidx = document.memberform.aliasparticipant.selectedIndex;" );
                buf.Append( "opt = optArr[pidx];" );
                buf.Append( "if ( aidx >= 0 && aidx < opt.length ) {" );
                buf.Append( "document.memberform.participant.value  = opt[aidx][1];" );
                buf.Append( "document.memberform.participantname.value  = opt[aidx][0];" );
                buf.Append( "} else {" );
                buf.Append( "document.memberform.participant.value  = \"\";" );
                buf.Append( "document.memberform.participantname.value  = \"\";" );
                buf.Append( "}" );
                buf.Append( "}" );

                // init member form
                buf.Append( "function initMemberForm() {" );
                // Resets the form to the first protocol and fills its alias list; admin_userdir
                // then syncs the hidden fields, while other templates select the alias radio.
                buf.Append( "document.memberform.protocol.selectedIndex=0;" );
                buf.Append( "onProtocolChange();" );
                if ( "admin_userdir".Equals( tpl ) )
                {
                    buf.Append( "onCandidateAliasChange();" );
                }
                else
                {
                    buf.Append( "document.memberform.alias[0].checked = true;" );
                    buf.Append( "onAliasChange();" );
                }
                buf.Append( "}" );

                buf.Append( "</script>" );
            }

            buf.Append( "</head>" );
            // onLoad calls initMemberForm only when the script above defined it, which happens
            // only when needmap is true.
            if ( needmap )
            {
                buf.Append( "<body onLoad=\"initMemberForm()\">" );
            }
            else
            {
                buf.Append( "<body>" );
            }

            buf.Append( "<table width=\"80%\">" );
            buf.Append(
                    "<tr><td><table><tr><td><a href=\"http://www.evlevel.com\"><img src=\"/webui/logo.jpg\" border=0></a><td>&nbsp;&nbsp;&nbsp;&nbsp;</td><td class=\"heading\">" +
                    TypeConv.toString( titleName ) + "</td></tr></table></td></tr>" );

            buf.Append(
                    "<tr><td>Request <a href=\"mailto:?subject=Secure and Manage IM - evleVel &body=Please use evleVel ( http://www.evlevel.com ) to Secure your conversations with me and everybody else. - thanks\">friends and colleagues</a> to Secure IM with evleVel </td></tr>"
            );

            if ( upgrade )
            {
                // A mandatory upgrade shows the stronger notice; otherwise only the "available"
                // notice shows.
                if ( mandatoryupgrade )
                {
                    buf.Append(
                            "<tr><td><font color=\"red\">Upgrade! Please <a href=\" http://www.evlevel.com/index.shtml?tpl=download.shtml \"><b>download</b></a> and use the latest evleVel version</font></td></tr>"
                    );
                }
                else
                {
                    buf.Append(
                            "<tr><td><font color=\"red\">Upgrade Available! Please <a href=\" http://www.evlevel.com/index.shtml?tpl=download.shtml \"><b>download</b></a> and use the latest evleVel version</font></td></tr>"
                    );
                }
            }

            // lknew is already false here when lklite is set, so this evaluation notice and the
            // limited-use notice below never both show.
            if ( lknew )
            {
                buf.Append(
                        "<tr><td><font color=\"green\">Evaluation software. Please <a href=\" http://www.evlevel.com/index.shtml?tpl=buy.shtml \"><b>purchase</b></a> a valid license.</font></td></tr>"
                );
            }

            if ( lklite )
            {
                buf.Append(
                        "<tr><td><font color=\"green\">Limited use software. Please <a href=\" http://www.evlevel.com/index.shtml?tpl=buy.shtml \"><b>purchase</b></a> a valid license.</font></td></tr>"
                );
            }

            // The license form submits by GET with a field named license, which is the request key
            // read at the top of this method.
            if ( lke )
            {
                buf.Append(
                        "<tr><td>" +
                        "<table><tr>" +
                        "<form action=\"/setlicense\" method=\"GET\">" +
                        "<td>License key</td><td><input size=40 type=\"text\" name=\"license\" value=\"\"></td><td><input type=submit name=\"do\" value=\"Go\"></td>" +
                        "</form>" +
                        "</tr></table>" +
                        "</tr></td>" );
            }

            buf.Append( "</table>" );


            // Opens the outer table and cell that hold the page body; FooterPage closes them.
            buf.Append( "<table width=\"90%\" border=\"0\">" );
            buf.Append( "<tr><td>" );
        }

        /// <summary>
        /// Copies the protocol's list into an array and sorts it using FriendlyName's own ordering.
        /// A protocol missing from the map yields an empty array, so its JavaScript array is
        /// written as new Array().
        /// </summary>
        private FriendlyName[] getFriendlyNames( Hashtable map, String protocol )
        {
            ArrayList names = ( ArrayList )map[ protocol ];
            if ( names == null )
            {
                return new FriendlyName[ 0 ];
            }
            FriendlyName[] array = new FriendlyName[ names.Count ];
            names.CopyTo( array, 0 );
            Array.Sort( array );
            return array;
        }
    }
}
