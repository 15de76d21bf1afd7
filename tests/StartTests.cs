using System;
using System.IO;
using System.Net;
using System.Text;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>
    /// The built program started as a user starts it, in the full mode.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FullModeServesLoginAcceptsAdminAndShowsAnAdminPage()
        {
            int http = TestEnv.FreePort();
            string config = "<config><local-ip-address>127.0.0.1</local-ip-address><http-server><port>" + http + "</port></http-server>"
                + "<kd-client><primary-host>127.0.0.1</primary-host><primary-port>" + TestEnv.FreePort() + "</primary-port>"
                + "<secondary-host>127.0.0.1</secondary-host><secondary-port>" + TestEnv.FreePort() + "</secondary-port><secure>false</secure></kd-client>"
                + "<proxyd-socks4><port>" + TestEnv.FreePort() + "</port></proxyd-socks4>"
                + "<proxy-msn><port>" + TestEnv.FreePort() + "</port><host>::1</host></proxy-msn>"
                + "<proxy-aim><port>" + TestEnv.FreePort() + "</port><host>::1</host></proxy-aim>"
                + "<proxy-yim><port>" + TestEnv.FreePort() + "</port><host>::1</host></proxy-yim></config>";
            using (ProgramRun run = new ProgramRun("", config))
            {
                string url = "http://127.0.0.1:" + http;
                Assert.Contains("Please Login", get(url + "/", null, out _));

                get(url + "/logincmd?userid=admin&password=wrong", null, out string refused);
                Assert.Null(refused);
                get(url + "/logincmd?userid=admin&password=admin", null, out string cookie);
                Assert.NotNull(cookie);

                string admin = get(url + "/?tpl=admin_usermgmt", cookie, out _);
                Assert.Contains("Manage login accounts", admin);
                Assert.Contains("Sign Out", get(url + "/?tpl=home", cookie, out _));

                Assert.True(run.Stop(), run.Output);
                Assert.Contains("stopped", run.Output);
            }
        }

        private static string get(string url, string cookie, out string setCookie)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.AllowAutoRedirect = false;
            if (cookie != null)
                req.Headers[HttpRequestHeader.Cookie] = cookie;
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                string c = resp.Headers[HttpResponseHeader.SetCookie];
                setCookie = c == null || c.IndexOf(';') < 0 ? c : c.Substring(0, c.IndexOf(';'));
                using (StreamReader r = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    return r.ReadToEnd();
            }
        }
    }
}
