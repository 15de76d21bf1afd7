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
                Assert.Contains("Please Login", AimTests.web(http, "GET /", null, null));
                Assert.DoesNotContain("Set-Cookie", AimTests.web(http, "POST /logincmd", null, "userid=admin&password=wrong"));
                string cookie = AimTests.login(http);
                Assert.NotEmpty(cookie);

                Assert.Contains("Manage login accounts", AimTests.web(http, "GET /?tpl=admin_usermgmt", cookie, null));
                Assert.Contains("Sign Out", AimTests.web(http, "GET /?tpl=home", cookie, null));

                Assert.True(run.Stop(), run.Output);
                Assert.Contains("stopped", run.Output);
            }
        }
    }
}
