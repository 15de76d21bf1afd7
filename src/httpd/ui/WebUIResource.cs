/*
 * Streams a static file from the component's install location to the HTTP connection. The URI is
 * first looked up in s_uriMap, then turned into a backslash path under that location. Paths that
 * resolve outside the location are refused.
 */
using System;
using System.IO;
using System.Collections;
using dorsalin.log;
using dorsalin.util;
using dorsalin.net;
using dorsalin.framework;

namespace dorsalin.httpd.ui
{
public class WebUIResource : LogCapability, HttpdURIHandler
{
    public static InitializableHashMap s_uriMap = new InitializableHashMap().keyIfNoValue(true);
    public void processRequest(string uri, string request, string user, Hashtable param, Connection output)
    {
        uri = s_uriMap.getString(uri);

        string location = dorsalin.framework.ComponentRegistry.getLocation(); 
        string root     = Path.GetFullPath(location + "\\");
        location    +=  uri.Replace('/', '\\');
        location     = Path.GetFullPath(location);
        // GetFullPath resolves ".." segments first. Any result that no longer starts with the
        // root, compared case-insensitively, is reported as not found and never opened.
        if (!location.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            throw new FileNotFoundException("Resource not found", uri);
        FileStream file = new FileStream(location, FileMode.Open, FileAccess.Read);
        try
        {
            // Copies in 4096-byte chunks until Read returns 0, so the file is never held whole in
            // memory.
            byte[] buf=new byte[4096];
            while (true)
            {
                int count = file.Read(buf, 0, buf.Length);
                if (count <= 0) break;
                output.write(buf, 0, count);
            }
        }
        finally
        {
            // Errors from Close are swallowed so they cannot replace an exception thrown by the
            // copy loop.
            try
            {
                file.Close();
            }
            catch (Exception)
            {
            }
        }
    }
}
}
