using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.httpd;
using dorsalin.proxy;
using dorsalin.proxy.kd;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>The web admin UI of the full mode that TestEnv runs in this process.</summary>
    public static class UiServer
    {
        public static readonly int Port = TestEnv.Http;

        public class Reply
        {
            public string Status, Location, Cookie, Type, Body;
        }

        public static Reply Get(string path, string cookie = null)
        {
            return parse(TestEnv.Web(Port, "GET " + path, cookie, null));
        }

        /// <summary>Posts the form fields (name, value, name, value, ...) url-encoded.</summary>
        public static Reply Post(string path, string cookie, params string[] fields)
        {
            StringBuilder body = new StringBuilder();
            for (int i = 0; i < fields.Length; i += 2)
                body.Append(i == 0 ? "" : "&").Append(fields[i]).Append('=').Append(Uri.EscapeDataString(fields[i + 1]));
            return parse(TestEnv.Web(Port, "POST " + path, cookie, body.ToString()));
        }

        private static Reply parse(string text)
        {
            int end = text.IndexOf("\r\n\r\n");
            Reply r = new Reply();
            string[] lines = text.Substring(0, end < 0 ? text.Length : end).Split(new[] { "\r\n" }, StringSplitOptions.None);
            r.Status = lines[0];
            foreach (string l in lines)
            {
                if (l.StartsWith("Location: ")) r.Location = l.Substring(10);
                if (l.StartsWith("Set-Cookie: ")) r.Cookie = l.Substring(12).Split(';')[0];
                if (l.StartsWith("Content-Type: ")) r.Type = l.Substring(14);
            }
            r.Body = end < 0 ? "" : text.Substring(end + 4);
            return r;
        }

        public static string Login(string user, string password)
        {
            Reply r = Post("/logincmd", null, "userid", user, "password", password);
            Assert.Equal("/", r.Location);
            return r.Cookie;
        }

        public static string Admin()
        {
            string cookie = Login("admin", "admin");
            Assert.NotNull(cookie);
            return cookie;
        }

        public static DBFeatureConfig Feature(string name)
        {
            return (DBFeatureConfig)ComponentRegistry.get(name + "-config");
        }
    }

    public class UiTests
    {
        private static readonly string Admin = UiServer.Admin();

        [Fact]
        public void LoginSetsCookieAndOnlyAdminReachesAdminPages()
        {
            UiServer.Reply anon = UiServer.Get("/?tpl=admin_usermgmt");
            Assert.Equal("HTTP/1.0 200 OK", anon.Status);
            Assert.Contains("/logincmd", anon.Body);
            Assert.DoesNotContain("Manage login accounts", anon.Body);

            UiServer.Reply bad = UiServer.Post("/logincmd", null, "userid", "admin", "password", "wrong");
            Assert.Equal("/", bad.Location);
            Assert.Null(bad.Cookie);

            Assert.Contains("Manage login accounts", UiServer.Get("/?tpl=admin_usermgmt", Admin).Body);

            // A login account signs in only while login accounts are enabled, and is no admin.
            UiServer.Get("/conflogstatus?status=True&feature=loginaccts&tpl=admin_deployment", Admin);
            UiServer.Post("/adminaddacct", Admin, "userid", "uiviewer", "password", "pw1", "verifypwd", "pw1");
            string viewer = UiServer.Login("uiviewer", "pw1");
            Assert.NotNull(viewer);
            Assert.DoesNotContain("Manage login accounts", UiServer.Get("/?tpl=admin_usermgmt", viewer).Body);

            // An admin command from another user adds nothing and signs that user out.
            UiServer.Reply refused = UiServer.Post("/adminaddacct", viewer, "userid", "uisneaky", "password", "x", "verifypwd", "x");
            Assert.Equal("/", refused.Location);
            Assert.Null(refused.Cookie);
            Assert.DoesNotContain("uisneaky", LookupCapability.cArchive().getLoginAccts());
            Assert.Contains("/logincmd", UiServer.Get("/", viewer).Body);

            UiServer.Get("/conflogstatus?status=False&feature=loginaccts&tpl=admin_deployment", Admin);
            Assert.Null(UiServer.Post("/logincmd", null, "userid", "uiviewer", "password", "pw1").Cookie);
        }

        [Fact]
        public void LoginAccountSeesOnlyTheConversationsItsAccessListAllows()
        {
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try
            {
                db.newConversation().setProtocol("msn").setFrom("uiaclfrom").setTo("uiaclto").setMessageCount(3).commit();
            }
            finally
            {
                db.close();
            }
            UiServer.Get("/conflogstatus?status=True&feature=loginaccts&tpl=admin_deployment", Admin);
            try
            {
                UiServer.Post("/adminaddacct", Admin, "userid", "uiacl", "password", "pw", "verifypwd", "pw");
                string viewer = UiServer.Login("uiacl", "pw");
                Assert.Contains("uiaclfrom", UiServer.Get("/?tpl=archive", Admin).Body);
                Assert.DoesNotContain("uiaclfrom", UiServer.Get("/?tpl=archive", viewer).Body);

                UiServer.Reply r = UiServer.Get("/confaddloglist?feature=adminacctacl&user=uiacl&tpl=admin_useracl"
                    + "&protocol=msn&alias=false&participant=uiaclto&always=true", Admin);
                Assert.Equal("/?tpl=admin_useracl&user=uiacl", r.Location);
                Assert.Contains("uiaclfrom", UiServer.Get("/?tpl=archive", viewer).Body);
            }
            finally
            {
                UiServer.Get("/conflogstatus?status=False&feature=loginaccts&tpl=admin_deployment", Admin);
            }
        }

        [Fact]
        public void SettingsToggleTurnsFeatureOffAndOn()
        {
            UiServer.Reply off = UiServer.Get("/conflogstatus?status=False&feature=presence&tpl=admin_logging", Admin);
            Assert.Equal("/?tpl=admin_logging", off.Location);
            Assert.False(UiServer.Feature("presence").isEnabled());
            Assert.Contains("Presence status(Online/Offline/Away/Idle) is not logged.", UiServer.Get("/?tpl=admin_logging", Admin).Body);

            UiServer.Get("/conflogstatus?status=True&feature=presence&tpl=admin_logging", Admin);
            Assert.True(UiServer.Feature("presence").isEnabled());
        }

        [Fact]
        public void AlwaysListAddAndRemoveThroughTheLoggingPage()
        {
            UiServer.Get("/confaddloglist?feature=log&tpl=admin_logging&protocol=msn&alias=false&participant=UiAlways%40x.com&always=true", Admin);
            Assert.True(UiServer.Feature("log").isInAlwaysList("msn", "uialways@x.com"));

            // The Remove link the page itself shows takes the entry off again.
            string page = UiServer.Get("/?tpl=admin_logging", Admin).Body;
            Match link = Regex.Match(page, "href=\"(/confremoveloglist\\?[^\"]*uialways[^\"]*)\"");
            Assert.True(link.Success);
            UiServer.Reply r = UiServer.Get(WebUtility.HtmlDecode(link.Groups[1].Value), Admin);
            Assert.Equal("/?tpl=admin_logging", r.Location);
            Assert.False(UiServer.Feature("log").isInAlwaysList("msn", "uialways@x.com"));
        }

        [Fact]
        public void LoginAccountsAreAddedAndChangePasswordsOnlyWhenTheFormIsRight()
        {
            UiServer.Get("/conflogstatus?status=True&feature=loginaccts&tpl=admin_deployment", Admin);
            try
            {
                UiServer.Post("/adminaddacct", Admin, "userid", "UiMismatch", "password", "a1", "verifypwd", "a2");
                Assert.DoesNotContain("uimismatch", LookupCapability.cArchive().getLoginAccts());

                UiServer.Reply added = UiServer.Post("/adminaddacct", Admin, "userid", "UiUser@x.com", "password", "old", "verifypwd", "old");
                Assert.Equal("/?tpl=admin_usermgmt", added.Location);
                Assert.Contains("uiuser@x.com", UiServer.Get("/?tpl=admin_usermgmt", Admin).Body);
                string cookie = UiServer.Login("uiuser@x.com", "old");

                UiServer.Reply wrongCurrent = UiServer.Post("/changepwd", cookie, "currpwd", "nope", "newpwd", "new", "verifypwd", "new");
                Assert.Equal("/?tpl=admin_changepassword", wrongCurrent.Location);
                UiServer.Reply mismatch = UiServer.Post("/changepwd", cookie, "currpwd", "old", "newpwd", "new", "verifypwd", "other");
                Assert.Equal("/?tpl=admin_changepassword", mismatch.Location);
                Assert.NotNull(UiServer.Login("uiuser@x.com", "old"));

                UiServer.Reply changed = UiServer.Post("/changepwd", cookie, "currpwd", "old", "newpwd", "new", "verifypwd", "new");
                Assert.Equal("/", changed.Location);
                Assert.Null(changed.Cookie);
                Assert.Null(UiServer.Post("/logincmd", null, "userid", "uiuser@x.com", "password", "old").Cookie);
                Assert.NotNull(UiServer.Login("uiuser@x.com", "new"));
            }
            finally
            {
                UiServer.Get("/conflogstatus?status=False&feature=loginaccts&tpl=admin_deployment", Admin);
            }
        }

        [Fact]
        public void ContentRulesAreStoredAndApplied()
        {
            UiServer.Get("/contentblockrule?protocol=msn&group=&name=uirule&value=uibadword", Admin);
            Assert.True(LookupCapability.cArchive().isMSNMessageBlocked("someone", "a uibadword here"));
            Match remove = Regex.Match(UiServer.Get("/?tpl=admin_contentblock", Admin).Body,
                "uibadword</td><td align=left>.*?href=\"(/contentblockrule\\?action=remove&amp;id=\\d+)\"");
            Assert.True(remove.Success);
            UiServer.Get(WebUtility.HtmlDecode(remove.Groups[1].Value), Admin);
            Assert.False(LookupCapability.cArchive().isMSNMessageBlocked("someone", "a uibadword here"));

            UiServer.Get("/contentnotifrule?name=uinotif&keywords=alpha+beta", Admin);
            UiServer.Get("/contentnotifemail?server=127.0.0.1&from=a%40x&to=b%40x&subject=s&freq=5&freqqual=h", Admin);
            string page = UiServer.Get("/?tpl=admin_contentnotif", Admin).Body;
            Assert.Contains("uinotif</td><td>alpha beta", page);
            Assert.Contains("<option value=\"h\"SELECTED>", page);
            UiServer.Get("/contentnotifrule?action=remove&name=uinotif", Admin);
            Assert.DoesNotContain("uinotif", UiServer.Get("/?tpl=admin_contentnotif", Admin).Body);
        }

        [Fact]
        public void FriendlyNameIsAddedAndListed()
        {
            UiServer.Reply r = UiServer.Get("/addfriendlyname?protocol=msn&participant=UiFriend%40x.com&participantname=Ui+Buddy", Admin);
            Assert.Equal("/?tpl=admin_userdir", r.Location);
            Assert.Equal("Ui Buddy", LookupCapability.cArchive().getFriendlyName("msn", "uifriend@x.com"));
            Assert.Contains("Ui Buddy", UiServer.Get("/?tpl=admin_userdir", Admin).Body);

            UiServer.Reply ctt = UiServer.Get("/msnalias.ctt", Admin);
            Assert.Equal("text/xml", ctt.Type);
            Assert.Contains("<contact>uifriend@x.com</contact>", ctt.Body);

            UiServer.Get("/addfriendlyname?protocol=msn&participant=UiQuote%40x.com&participantname=Bob+%22Boss%22", Admin);
            Assert.Contains("new Array(\"Bob \\\"Boss\\\"\", \"uiquote@x.com\")", UiServer.Get("/?tpl=admin_groups", Admin).Body);
        }

        [Fact]
        public void PolicyExportedFromPolicyXmlIsImportedAgain()
        {
            UiServer.Get("/contentblockrule?protocol=aim&group=uigroup&name=uipolicy&value=uipolicyword", Admin);
            UiServer.Get("/confaddloglist?feature=permission&tpl=admin_permission&protocol=yim&alias=false&participant=uipolicyuser&always=false", Admin);
            UiServer.Get("/addfriendlyname?protocol=aim&participant=uipolicyaim&participantname=PolicyName", Admin);
            UiServer.Get("/addfriendlyname?protocol=aim&participant=uipolicyamp&participantname=Tom+%26+Jerry", Admin);
            UiServer.Reply export = UiServer.Get("/policy.xml", Admin);
            Assert.Equal("text/xml", export.Type);
            Assert.Contains("uipolicyword", export.Body);

            IMArchiveDB db = new IMArchiveDBImpl(false);
            try
            {
                foreach (DBContentRule rule in db.getContentRules())
                    if (rule.getValue() == "uipolicyword")
                        db.remove(rule.getID());
            }
            finally
            {
                db.close();
            }
            UiServer.Feature("permission").removeFromList(new AccountID("yim", "uipolicyuser"));

            UiServer.Reply import = UiServer.Post("/importpolicy", Admin, "tpl", "admin_deployment", "policy", export.Body);
            Assert.Equal("/?tpl=admin_deployment", import.Location);
            Assert.True(UiServer.Feature("permission").isInNeverList("yim", "uipolicyuser"));
            db = new IMArchiveDBImpl(false);
            try
            {
                DBContentRule found = Array.Find(db.getContentRules(), rule => rule.getValue() == "uipolicyword");
                Assert.NotNull(found);
                Assert.Equal("uigroup", found.getGroup());
            }
            finally
            {
                db.close();
            }
            Assert.Equal("PolicyName", LookupCapability.cArchive().getFriendlyName("aim", "uipolicyaim"));
        }

        [Fact]
        public void ProtocolsFormAsABrowserSubmitsItEnablesExactlyTheTickedProtocols()
        {
            UiServer.Feature("yimallow").setEnabled(true);
            string page = UiServer.Get("/?tpl=admin_protocols", Admin).Body;
            // a browser sends a ticked box's VALUE, or "on" when it has none
            Func<string, string> ticked = name => {
                Match box = Regex.Match(page, "NAME=\"" + name + "\"( VALUE=\"([^\"]*)\")?");
                Assert.True(box.Success);
                return name + "=" + (box.Groups[2].Success ? box.Groups[2].Value : "on");
            };
            try
            {
                Assert.Equal("/?tpl=admin_protocols", UiServer.Get("/enableprotocols?" + ticked("aim") + "&" + ticked("msn"), Admin).Location);
                Assert.True(UiServer.Feature("aimallow").isEnabled());
                Assert.True(UiServer.Feature("msnallow").isEnabled());
                Assert.False(UiServer.Feature("yimallow").isEnabled());
            }
            finally
            {
                UiServer.Feature("yimallow").setEnabled(true);
            }
        }

        [Fact]
        public void LicenseKeyEnteredStaysAsLicenseKeyDecides()
        {
            UiServer.Reply r = UiServer.Post("/setlicense", Admin, "license", "not-a-licence-key");
            Assert.Equal("/", r.Location);
            Assert.Equal("", LicenseKey.get());
            Assert.Contains("Evaluation software", UiServer.Get("/", Admin).Body);
        }
    }
}
