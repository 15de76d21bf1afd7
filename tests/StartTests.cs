using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
            // another program holds the AIM relay's port
            TcpListener busy = new TcpListener(IPAddress.Any, 0);
            busy.Start();
            using (ProgramRun run = new ProgramRun("", AimTests.config("aim", ((IPEndPoint)busy.LocalEndpoint).Port, http)))
            {
                Assert.Contains("Please Login", TestEnv.Web(http, "GET /", null, null));
                Assert.DoesNotContain("Set-Cookie", TestEnv.Web(http, "POST /logincmd", null, "userid=admin&password=wrong"));
                string cookie = TestEnv.Login(http);
                Assert.NotEmpty(cookie);

                Assert.Contains("Manage login accounts", TestEnv.Web(http, "GET /?tpl=admin_usermgmt", cookie, null));
                Assert.Contains("Sign Out", TestEnv.Web(http, "GET /?tpl=home", cookie, null));

                Assert.True(run.Stop(), run.Output);
                Assert.Contains("stopped", run.Output);
            }
            busy.Stop();
        }

        [Fact]
        public void WebUIFileAndFaviconAreServedWithTheShippedBytes()
        {
            int http = TestEnv.FreePort();
            using (new ProgramRun("", AimTests.config("aim", TestEnv.FreePort(), http)))
                foreach (string file in new[] { "webui/master.css", "favicon.ico" })
                    using (TcpClient c = new TcpClient("127.0.0.1", http))
                    {
                        byte[] req = Encoding.ASCII.GetBytes("GET /" + file + " HTTP/1.0\r\n\r\n");
                        c.GetStream().Write(req, 0, req.Length);
                        MemoryStream reply = new MemoryStream();
                        c.GetStream().CopyTo(reply);
                        byte[] all = reply.ToArray();
                        int body = Encoding.GetEncoding("iso-8859-1").GetString(all).IndexOf("\r\n\r\n") + 4;
                        Assert.Equal(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file)), all.Skip(body).ToArray());
                    }
        }
    }
}
