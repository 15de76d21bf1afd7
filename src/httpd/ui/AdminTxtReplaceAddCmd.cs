/*
 * Admin-only command that adds a text-replacement rule. It reads the pattern, replacement and
 * return template from the request, stores the rule through the archive when the pattern is
 * non-empty, then redirects.
 */
using System;

using dorsalin.util;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.proxy;

namespace dorsalin.httpd.ui
{
    public class AdminTxtReplaceAddCmd : BaseCmd
    {
        ///<summary>True if this command requires admin access</summary>
        public override bool isAdminCmd()
        {
            return true;
        }

        public override void processRequest(String uri, String request, String user,
            System.Collections.Hashtable param, Connection output)
        {
            ConfigurationMap pmap = new ConfigurationMap(param);
            String pattern = pmap.get("name", "").getString();
            String @value = pmap.get("value", "").getString();
            String tpl = pmap.get("tpl", "admin_txtreplace").getString();
            
            // A missing or empty name skips the add, but the redirect below still happens, so an
            // empty submit simply reloads the page.
            if (pattern.Length > 0)
            {
                RegexPatternValue entry = new RegexPatternValue(0, pattern, @value);
                LookupCapability.cArchive().addTxtReplace(null, entry);
            }
            
            // Thrown on every path to end the request. With no tpl parameter, the browser is sent
            // to /?tpl=admin_txtreplace.
            throw new RedirectException("/?tpl=" + tpl);
        }
    }
}
