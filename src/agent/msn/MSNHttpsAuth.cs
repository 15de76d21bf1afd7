/*
 * Gets the login ticket over HTTPS in two requests. The first fetches the nexus's PassportURLs
 * header, whose DALogin entry names the login host and path. The second sends a GET there with an
 * Authorization header built from user, password and challenge, and the quoted from-PP value is
 * cut from its Authentication-Info header. getURLHeader opens one secure connection per request,
 * follows up to four 301 or 302 redirects, and reads only up to the blank line that ends the
 * headers. getAuth retries the whole exchange up to five times, one second apart.
 */
using System;
using System.Collections;

using dorsalin.util;
using dorsalin.net;
using dorsalin.log;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.agent.msn {
    public class MSNHttpsAuth : LogCapability {
        private string m_host;
        private int m_port;

        /// <summary>
        /// host and port of the Passport nexus; the login server it names is asked on the same port.
        /// </summary>
        public MSNHttpsAuth(string host, int port) {
            m_host = host;
            m_port = port;
        }
	
        public string getAuth(string userid, string password, string challenge) {
            // At most five attempts, logged as 0 to 4; the fifth failure rethrows, so the closing
            // return null is never reached.
            for(int i=0; i<5; i++) {
                try {
                    return getAuthInternal(userid, password, challenge);
                } catch(Exception e) {
                    log().error((i + " getAuth failed: " + userid + ", " + challenge + ", " + e.Message));
                    if(i == 4) {
                        throw e;
                    }
                }
                System.Threading.Thread.Sleep(1000);
            }
            return null;
        }


	    public string getAuthInternal(string userid, string password, string challenge)  {
            string host = null, uri = null;

            // The header value is a comma-separated list, and only its DALogin entry is used.
            string header = getURLHeader(userid, m_host, m_port, "/rdr/pprdr.asp", "PassportURLs", 4, null);
            string[] param = Helper.split(header, ",");
            for(int i=0; i<param.Length; i++) {
                if(param[i].StartsWith("DALogin=")) {
                    int s = "DALogin=".Length;
                    int e = param[i].Length;
                    string nexusURL = param[i].Substring(s, e - s);
                    // DALogin has no scheme and is split at the first slash, e.g. abc/def/ghi
                    // gives host abc and uri /def/ghi; a value with no slash fails login.
                    int split = nexusURL.IndexOf('/');
                    if(split == -1) {
				        throw new MSNException.LoginFailed(userid, "Invalid Login URL '"+ nexusURL + "'");
                    }
                    s = 0; e = split;
                    host= nexusURL.Substring(s, e - s);
                    s = split; e = nexusURL.Length;
                    uri = nexusURL.Substring(s, e - s);
                    break;
                }
            }

            string ret = null;

            Hashtable headers = new Hashtable();
            string key = "Authorization";
            // The challenge is appended unchanged after the url-encoded user id and password.
            string val = "Passport1.4 OrgVerb=GET,OrgURL=http%3A%2F%2Fmessenger%2Emsn%2Ecom,sign-in=" + 
                            Helper.urlParamEncode(userid) + ",pwd=" + 
                            Helper.urlParamEncode(password) + "," + challenge;
    		headers[key] = val;
            header = getURLHeader(userid, host, m_port, uri, "Authentication-Info", 4, headers);

            param = Helper.split(header, ",");
            // Stops at the first entry starting with from-pp in any case; the ticket is the text
            // between its first and last single quote, e.g. from-PP='t=x' gives t=x, and adjacent
            // quotes or a missing quote fail login.
            for(int i=0; ret==null && i<param.Length; i++) {
                if(param[i].ToLower().StartsWith("from-pp")) {
                    int s = param[i].IndexOf('\'');
                    int e = param[i].LastIndexOf('\'');
                    if(s < 0 || e < 0 || e - s < 2) {
				        throw new MSNException.LoginFailed(userid, "invalid auth info: " + header);
                    }
                    s = s + 1;
                    ret = param[i].Substring(s, e - s);
                }
            }
            return ret;
	    }

        private static int readResponseHeaders(Connection conn) {
            // Appends socket data after what was already read until a blank line appears, and
            // returns the total byte count. Each pass rescans from the start, and if readLine
            // throws the scan stops and another socket read follows.
            int read = 0;
            Buffer buf;
            bool done;
            do {
                read += conn.readFromOffset(read);
                buf = Buffer.wrap(conn.buffer, 0, read);
                done = false;
                while(!done) {
                    try {
                        string line = BufHelper.readLine(buf, true);
                        done = (line.Length == 0);
                    } catch(Exception) {
                        break;
                    }
                }
            } while(!done);
            return read;
        }

        private string getURLHeader(string userid, string host, int port, string uri, string header, int redirectsAllowed, Hashtable reqHeaders) {
            log().debug("( " + host + ":" + port + ") :" + uri + "  Connecting...");
            Connection conn = new Connection(Helper.newSecureSocket(host, port, this), "msn-https-auth", true);
            try { 
                Buffer buf = request(host, port, uri, reqHeaders);
                conn.write(buf.flip());
                buf.done();

                int read = readResponseHeaders(conn);
                buf = Buffer.wrap(conn.buffer, 0, read);

                bool isRedirect=false, isOK = false;
                string ret = null;

                for(int line=0; buf.hasRemaining(); line++) {
                    string str = BufHelper.readLine(buf);
                    log().debug(line + " ( " + host + ":" + port + " ) " + str);
                    if(line == 0) {
                        string[] resp = Helper.split(str);
                        if(resp.Length > 2) {
                            if(resp[1].Equals("301") || resp[1].Equals("302")) {
                                isRedirect = true;
                            } else if (resp[1].Equals("200")) {
                                isOK = true;
                            }
                        }
                            
                        if(!isOK && !isRedirect) {
                            throw new MSNException.LoginFailed(userid, "Response=" + str);
                        }

                        if(isRedirect && redirectsAllowed == 0) {
                            throw new MSNException.LoginFailed(userid, "Too many redirects. last host=" + host);
                        }

                        log().debug("redirect=" + isRedirect + ", ok=" + isOK);
                    }
                    // The blank line ends the headers; reaching it without a result leads to the
                    // not-found error below.
                    if(str.Length == 0) { break; }
                    if(isRedirect) {
                        if(str.ToLower().StartsWith("location:")) {
                            string location = str.Substring("location:".Length).Trim();
                            str = location.Substring("https://".Length);
                            int index = str.IndexOf('/');
                            string newHost = str.Substring(0, index);
                            string newURI = str.Substring(index, str.Length - index);

                            ret = getURLHeader(userid, newHost, m_port, newURI, header, redirectsAllowed - 1, reqHeaders);
                            break;
                        }
                    } else if (str.StartsWith(header + ":")) {
                        ret = str.Substring(header.Length + 1).Trim();
                        break;
                    }
                }
                if(ret != null) {
                    return ret;
                }
                throw new MSNException.LoginFailed(userid, "Header '" + header + "' not found at " + host + ":" + port + uri);
            } finally {
                // Closed even when a nested redirect or a failed status throws.
                conn.close();
            }
        }

        private Buffer request(string host, int port, string uri, Hashtable reqHeaders) {
            // Adds User-Agent, Host and Accept to the caller's own table, overwriting keys of the
            // same name; the headers are written in Hashtable enumeration order, which is not
            // insertion order.
            if (reqHeaders==null) {
                reqHeaders = new Hashtable();
            }

            Buffer request = Buffer.allocate().setAutoIncrEnabled(true);
            string k = "User-Agent", v = "UnifiedMessenger";
            reqHeaders[k] = v;
            k = "Host"; v = host + ":" + port;
            reqHeaders[k] = v;
            k = "Accept"; v = "text/html, image/gif, image/jpeg, *; q=.2, */*; q=.2";
            reqHeaders[k] = v;

            BufHelper.writeLine(request, "GET " + uri + " HTTP/1.0");

            foreach(string hKey in reqHeaders.Keys) {
                v = (string)reqHeaders[hKey];
                BufHelper.writeLine(request, hKey + ": " + v);
            }
            BufHelper.writeLine(request, "");

            return request;
        }
    }
}
