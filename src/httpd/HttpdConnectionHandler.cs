/*
 * Serves HTTP over an accepted socket. handleConnection wraps the socket in a PDUConnection that
 * is given this object as its factory, and createFromPDUOpcode turns a read buffer into one
 * complete response. To do that it parses the request as a MimeMsg, finds the user from a token
 * cookie or Basic credentials, and collects query or form parameters into a Hashtable. It then
 * dispatches to the handler registered under "http:" plus the URI, rerouting anonymous requests
 * for most paths to "/". Responses are written straight to the connection as raw status line,
 * headers and body, and redirect exceptions from handlers drive login and logout through the token
 * store and cookie.
 */
using dorsalin.framework;
using dorsalin.httpd.ui;
using dorsalin.log;
using dorsalin.net;
using dorsalin.proxy;
using dorsalin.util;
using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.httpd
{
    /// <summary>
    /// Each instance serves a single socket, since m_node holds the connection in use and is shared
    /// by every method below.
    /// </summary>
    public class HttpdConnectionHandler : LookupCapability, PDUFactory, ConnectionHandler
    {
        public HttpdConnectionHandler()
        {
        }

        /// <summary>
        /// Reads until the connection reports it is closed. Any exception is logged, and the
        /// finally block always closes the connection and clears m_node, so the handler keeps no
        /// socket afterwards.
        /// </summary>
        public void handleConnection(Socket socket)
        {
            try
            {
                m_node = new PDUConnection(socket, "httpd", false, this);
                while (true)
                {
                    if (m_node.isClosed())
                    {
                        break;
                    }
                    m_node.readPDU(true);
                }
            }
            catch (Exception e)
            {
                log().error("connection failed: " + e.ToString(), e);
            }
            finally
            {
                if (m_node != null)
                {
                    m_node.close();
                }
                m_node = null;
            }
        }

        /// <summary>
        /// Responses leave as raw buffers through m_node.write rather than as PDUs, so any call
        /// here throws.
        /// </summary>
        public PDU writePDUOpcode(PDU pdu, Buffer buf)
        {
            throw new Exception("httpd conn handler does not write pdus");
        }

        /// <summary>
        /// Stores parameters that may repeat. The first value for a key is kept as a plain string,
        /// a second turns the entry into an ArrayList holding both, and later values are appended.
        /// For example, a=1&amp;a=2&amp;a=3 ends as an ArrayList of 1, 2, 3, so readers of the map
        /// must handle both shapes.
        /// </summary>
        private void add(Hashtable map, string k, string v)
        {
            object oldv = map[k];
            if (oldv == null)
            {
                map[k] = v;
                return;
            }
            else if (oldv is string)
            {
                ArrayList newl = new ArrayList();
                newl.Add(oldv);
                newl.Add(v);
                map[k] = newl;
                return;
            }
            ArrayList old = (ArrayList)oldv;
            old.Add(v);
            map[k] = old;
        }

        /// <summary>
        /// Splits the Cookie header on ';', trims each pair and splits it on '='. The first pair
        /// whose lower-cased name matches the token cookie name wins. Pairs that do not split into
        /// exactly two parts are skipped, and a null header gives null.
        /// </summary>
        private string getAuthToken(string cookie)
        {
            if (cookie == null)
            {
                return null;
            }
            string[] split = Helper.split(cookie, ";");
            string authToken = null;
            for (int i = 0; authToken == null && i < split.Length; i++)
            {
                string[] s2 = Helper.split(split[i].Trim(), "=");
                if (s2.Length == 2 && s2[0].ToLower().Equals("networktwisterid"))
                {
                    authToken = s2[1];
                }
            }
            return authToken;
        }

        /// <summary>
        /// The cookie is emitted only when a user is known and is scoped to path '/', so anonymous
        /// responses carry no Set-Cookie.
        /// </summary>
        private void writeCookie(Buffer buf, string authToken, string userid)
        {
            if (userid != null)
            {
                BufHelper.writeLine(buf, "Set-Cookie: networktwisterid=" + authToken + "; Path=/");
            }
        }

        /// <summary>
        /// Returns the user id only when the Authorization header uses the Basic scheme, matched
        /// case-insensitively, and the authenticator accepts the credentials; every other case
        /// gives null. The decoded text is split at its first colon, so "u1:p:q" gives user "u1"
        /// and password "p:q".
        /// </summary>
        private string getBasicAuth(MimeMsg msg)
        {
            string ah = msg.getHeader("authorization");
            if (ah == null)
            {
                return null;
            }
            string ahlow = ah.ToLower();
            if (!ahlow.StartsWith("basic "))
            {
                return null;
            }
            // Six is the length of the "basic " prefix checked just above.
            ah = ah.Substring(6).Trim();
            ah = Helper.toString(Helper.fromBase64(ah));
            int colon = ah.IndexOf(':');
            if (colon < 0)
            {
                return null;
            }
            string userid = ah.Substring(0, colon);
            string pass = ah.Substring(colon + 1);
            if (!cAuthenticator().authenticate(userid, pass))
            {
                return null;
            }
            return userid;
        }

        /// <summary>
        /// Always returns null. The response is written directly to m_node, and the connection is
        /// closed before returning. When writing or handling fails, the exception instead
        /// propagates to handleConnection, whose finally block closes the connection.
        /// </summary>
        public PDU createFromPDUOpcode(Buffer readbuf)
        {
            MimeMsg hmsg = new MimeMsg(readbuf, true, false);
            string cookie = hmsg.getHeader("cookie");
            string authtoken = getAuthToken(cookie);
            // The cookie token is looked up together with the remote address. When that yields no
            // user, Basic credentials are tried as a fallback.
            string userid = authtoken == null ? null : cAuthToken().getUser(authtoken, m_node.getRemoteAddress());
            if (userid == null)
            {
                userid = getBasicAuth(hmsg);
            }

            // Header 0 is the request line, such as "GET /a?x=1 HTTP/1.1", and its second token
            // "/a?x=1" is the URI together with its query.
            string method = hmsg.getHeaderAt(0);
            string uri = null;
            string args = null;
            string uriPlusArgs = Helper.split(method)[1];
            // The method is matched by prefix. For GET, "/a?x=1" gives uri "/a" and args "x=1",
            // and with no '?' args is empty. POST takes its parameters from the body, and any
            // other method throws, which ends the connection.
            if (method.StartsWith("GET"))
            {
                string[] split = Helper.split(uriPlusArgs, "?");
                uri = split[0];
                args = split.Length > 1 ? split[1] : "";
            }
            else if (method.StartsWith("POST"))
            {
                uri = Helper.split(method)[1];
                args = hmsg.getBody();
            }
            else
            {
                throw new Exception("invalid request type: " + method);
            }

            // When chttpd() requires Basic auth, an unauthenticated request for any path gets a
            // 401 challenge naming the configured realm, and the connection is closed without
            // dispatching to a handler.
            if (userid == null && chttpd().isBasicAuth())
            {
                Buffer tmp = Buffer.allocate();
                BufHelper.writeLine(tmp, "HTTP/1.1 401 Please Login with valid credentials.");
                BufHelper.writeLine(tmp, "WWW-Authenticate: Basic realm=\"" + chttpd().getRealm() + "\"");
                BufHelper.writeLine(tmp, "Content-Type: text/plain");
                addNecessaryHeaders(tmp, false);
                BufHelper.writeLine(tmp, "");
                BufHelper.writeLine(tmp, "Please Login with valid credentials.");
                try
                {
                    m_node.write(tmp.flip());
                    tmp.done();
                }
                catch (Exception e)
                {
                    string msg = "Could not write auth challenge : " + uri;
                    log().info(msg, e);
                    throw new Exception(msg);
                }
                m_node.close();
                return null;
            }

            // Login state travels in the same map as request parameters. Because it is added
            // first, a request parameter with the same name becomes a second value instead of
            // replacing it.
            Hashtable xmlreq = new Hashtable();
            if (userid != null)
            {
                add(xmlreq, "loginid", userid);
                add(xmlreq, "loginok", "true");
            }
            else
            {
                add(xmlreq, "loginok", "false");
            }
            HttpdURIHandler h = (HttpdURIHandler)ComponentRegistry.get("http:" + uri);

            // Without a user, only URIs with the listed prefixes, or those whose handler is a
            // WebUIResource, are served as asked. Any other request goes to the "/" handler and
            // its parameters are dropped. Matching is by prefix, so "/login2" also passes.
            if (userid == null && !uri.StartsWith("/login") && !uri.StartsWith("/kdsrv")
                    && !uri.StartsWith("/header") && !uri.StartsWith("/footer")
                    && !uri.StartsWith("/nav") && !uri.StartsWith("/favicon.ico") && !(h is WebUIResource))
            {
                uri = "/";
                h = (HttpdURIHandler)ComponentRegistry.get("http:" + uri);
            }
            else
            {
                // Parameters are split on '&' and then '='. A name without '=' gets an empty
                // value, and every value is URL-decoded and trimmed, so "a=1&c" gives a="1" and
                // c="".
                if (args.Length > 0)
                {
                    string[] subs2 = Helper.split(args, "&");
                    for (int i2 = 0; i2 < subs2.Length; i2++)
                    {
                        string[] s2 = Helper.split(subs2[i2], "=");
                        string v = s2.Length == 1 ? "" : Helper.urlParamDecode(s2[1]);
                        v = v.Trim();
                        add(xmlreq, s2[0], v);
                    }
                }
            }

            try
            {
                // An unknown URI gets a bare 404 with no body.
                if (h == null)
                {
                    Buffer tmp = Buffer.allocate();
                    BufHelper.writeLine(tmp, "HTTP/1.0 404 NotFound");
                    writeCookie(tmp, authtoken, userid);
                    addNecessaryHeaders(tmp, false);
                    BufHelper.writeLine(tmp, "");
                    m_node.write(tmp.flip());
                    tmp.done();
                }
                else if (h is Redirectable)
                {
                    try
                    {
                        bool allow = !(h is BaseCmd) || ((BaseCmd)h).isAllowed(userid);
                        if (!allow)
                        {
                            throw new LogoutRedirectException("/");
                        }

                        h.processRequest(uri, uriPlusArgs, userid, xmlreq, m_node);
                    }
                    catch (RedirectException e2)
                    {
                        Buffer tmp = Buffer.allocate();
                        BufHelper.writeLine(tmp, "HTTP/1.0 302 Moved");
                        if (e2 is LoginSuccessRedirectException)
                        {
                            LoginSuccessRedirectException s = (LoginSuccessRedirectException)e2;
                            userid = s.getUserid();
                            authtoken = cAuthToken().addUser(m_node.getRemoteAddress(), userid);
                        }
                        else if (e2 is LogoutRedirectException)
                        {
                            userid = null;
                            cAuthToken().removeToken(authtoken);
                        }
                        writeCookie(tmp, authtoken, userid);

                        BufHelper.writeLine(tmp, "Location: " + e2.Message);
                        addNecessaryHeaders(tmp, false);
                        BufHelper.writeLine(tmp, "");
                        m_node.write(tmp.flip());
                        tmp.done();
                    }
                }
                else
                {
                    // Other handlers get a 200 whose Content-Type is chosen by URI suffix; .ctt
                    // counts as XML and unknown suffixes as HTML. The headers are written before
                    // processRequest, which then writes the body onto the same connection.
                    Buffer tmp2 = Buffer.allocate();
                    BufHelper.writeLine(tmp2, "HTTP/1.0 200 OK");
                    writeCookie(tmp2, authtoken, userid);
                    if (uri.EndsWith(".txt"))
                    {
                        BufHelper.writeLine(tmp2, "Content-Type: text/plain");
                    }
                    else if (uri.EndsWith(".gif"))
                    {
                        BufHelper.writeLine(tmp2, "Content-Type: image/gif");
                    }
                    else if (uri.EndsWith(".xml"))
                    {
                        BufHelper.writeLine(tmp2, "Content-Type: text/xml");
                    }
                    else if (uri.EndsWith(".ctt"))
                    {
                        BufHelper.writeLine(tmp2, "Content-Type: text/xml");
                    }
                    else if (uri.EndsWith(".jpeg"))
                    {
                        BufHelper.writeLine(tmp2, "Content-Type: image/jpeg");
                    }
                    else if (uri.EndsWith(".jpg"))
                    {
                        BufHelper.writeLine(tmp2, "Content-Type: image/jpeg");
                    }
                    else if (uri.EndsWith(".ico"))
                    {
                        BufHelper.writeLine(tmp2, "Content-Type: image/x-icon");
                    }
                    else if (uri.EndsWith(".css"))
                    {
                        BufHelper.writeLine(tmp2, "Content-Type: text/css");
                    }
                    else
                    {
                        BufHelper.writeLine(tmp2, "Content-Type: text/html");
                    }
                    // Only WebUIResource responses are cacheable; everything else carries no-cache
                    // headers.
                    addNecessaryHeaders(tmp2, h is dorsalin.httpd.ui.WebUIResource);
                    BufHelper.writeLine(tmp2, "");
                    m_node.write(tmp2.flip());
                    h.processRequest(uri, uriPlusArgs, userid, xmlreq, m_node);
                    tmp2.done();
                }

            }
            catch (Exception e)
            {
                // Any failure here, including a non-redirect exception from a handler, is logged
                // at info and rethrown with only the URI, which ends the read loop in
                // handleConnection.
                string msg = "Could not write response: " + uri;
                log().info(msg, e);
                throw new Exception(msg);
            }

            m_node.close();
            return null;
        }

        /// <summary>
        /// Adds the headers every response shares. It writes either an Expires one month ahead or
        /// the no-cache directives, then Date, Server, and Connection: close, in keeping with
        /// closing the connection after each response.
        /// </summary>
        private void addNecessaryHeaders(Buffer buf, bool cache)
        {
            int now = cTimeOffset().currGMTTime();
            if (cache)
            {
                // 2592000 is 30 × 24 × 3600, which is thirty days counted in seconds.
                int oneMonth = now + 2592000;
                BufHelper.writeLine(buf, "Expires: " + HttpUtil.getHttpDate(cTimeOffset().getDate(oneMonth)));
            }
            else
            {
                BufHelper.writeLine(buf, "Cache-Control: no-cache");
                BufHelper.writeLine(buf, "Pragma: no-cache,must-revalidate");
            }
            BufHelper.writeLine(buf, "Date: " + HttpUtil.getHttpDate(cTimeOffset().getDate(now)));
            BufHelper.writeLine(buf, "Server: DorsaLin Httpd 1.0");
            BufHelper.writeLine(buf, "Connection: close");
        }

        /// <summary>
        /// Formats dates in the fixed English form used by HTTP headers, looking up day and month
        /// names by index.
        /// </summary>
        public class HttpUtil
        {
            /// <summary>
            /// Indexed by DayOfWeek, which numbers Sunday as 0, so the array must start with Sun.
            /// </summary>
            public static string[] DAYS;
            /// <summary>
            /// Indexed by Month - 1, so January sits at 0.
            /// </summary>
            public static string[] MONTHS;
            static HttpUtil()
            {
                string[] tmp = new String[]{
				"Sun",
				"Mon",
				"Tue",
				"Wed",
				"Thu",
				"Fri",
				"Sat"};
                DAYS = tmp;

                tmp = new String[]{
				"Jan",
				"Feb",
				"Mar",
				"Apr",
				"May",
				"Jun",
				"Jul",
				"Aug",
				"Sep",
				"Oct",
				"Nov",
				"Dec"};
                MONTHS = tmp;
            }

            public HttpUtil()
            {
            }

            /// <summary>
            /// Uses the fields of dt as they are, without converting time zones, so the caller must
            /// pass a UTC value. The day is not padded: day 6 of month 3 at 9:05:07 on a Wednesday
            /// gives "Wed, 6 Mar &lt;year&gt; 09:05:07 GMT".
            /// </summary>
            public static String getHttpDate(DateTime dt)
            {
                int year = dt.Year;
                int month = dt.Month - 1;
                int date = dt.Day;
                int weekday = (int)dt.DayOfWeek;
                int hh = dt.Hour;
                int mm = dt.Minute;
                int ss = dt.Second;
                StringBuilder buf = new StringBuilder();
                buf.Append(DAYS[weekday]);
                buf.Append(',');
                buf.Append(' ');
                buf.Append(date);
                buf.Append(' ');
                buf.Append(MONTHS[month]);
                buf.Append(' ');
                buf.Append(year);
                buf.Append(' ');
                append2DigitNum(buf, hh, '0');
                buf.Append(':');
                append2DigitNum(buf, mm, '0');
                buf.Append(':');
                append2DigitNum(buf, ss, '0');
                buf.Append(" GMT"); // should be GMT for http1.1 header
                return buf.ToString();
            }

            /// <summary>
            /// Adds one prefix character only for values below 10, so 5 gives "05" and 42 gives
            /// "42". Values of 100 or more are written in full.
            /// </summary>
            public static void append2DigitNum(StringBuilder buf, int num, char prefixChar)
            {
                if (num < 10)
                {
                    buf.Append(prefixChar);
                }
                buf.Append(num);
            }

        }

        /// <summary>
        /// Set and cleared by handleConnection. createFromPDUOpcode uses it for writing, closing
        /// and reading the remote address.
        /// </summary>
        private PDUConnection m_node = null;
    }
}
