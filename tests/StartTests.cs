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
            using (ProgramRun run = new ProgramRun("", AimTests.config("aim", TestEnv.FreePort(), http)))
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
        }
    }
}
