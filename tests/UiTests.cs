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
    /// <summary>
    /// The web admin UI as the server serves it: the real HttpdListener on a loopback port, with
    /// the components of the full mode (framework/this.cs) that the pages and commands use.
    /// </summary>
    public static class UiServer
    {
        public static readonly int Port;

        private static readonly string[] Components = {
            "archive dorsalin.proxy.archive.DBMsgArchive", "auth-token dorsalin.proxy.security.AuthTokenImpl",
            "authenticator dorsalin.proxy.security.AuthenticatorImpl", "upstreamproxy dorsalin.db.UpstreamProxyConf",
            "log-config dorsalin.db.DBLogConfigImpl", "permission-config dorsalin.db.DBPermissionConfigImpl",
            "presence-config dorsalin.db.DBPresenceConfigImpl", "socialnetwork-config dorsalin.db.DBSocialNetworkConfigImpl",
            "contentpolicy-config dorsalin.db.DBContentPolicyConfigImpl", "contentnotif-config dorsalin.db.DBContentNotifConfigImpl",
            "contentblock-config dorsalin.db.DBContentBlockConfigImpl", "localiplock-config dorsalin.db.DBLocalIPLockConfigImpl",
            "txtreplace-config dorsalin.db.DBTxtReplaceConfigImpl", "periodicreport-config dorsalin.db.DBPeriodicReportConfigImpl",
            "filetransfer-config dorsalin.db.DBFileTransferConfigImpl", "filetransferaudit-config dorsalin.db.DBFileTransferAuditingConfigImpl",
            "loginaccts-config dorsalin.db.DBLoginAcctsConfigImpl", "audio-config dorsalin.db.DBAudioConfigImpl",
            "cam-config dorsalin.db.DBCamConfigImpl", "game-config dorsalin.db.DBGameConfigImpl",
            "notifsender-config dorsalin.db.DBNotifSenderConfigImpl", "security-config dorsalin.db.DBAlwaysSecureConfigImpl",
            "aliashostname-config dorsalin.db.DBAliasHostnameConfigImpl", "alwayscountmsgs-config dorsalin.db.DBAlwaysCountMsgsConfigImpl",
            "indexer-config dorsalin.db.DBIndexerConfigImpl", "proxy-config dorsalin.db.DBProxyConfigImpl",
            "sniff-config dorsalin.db.DBSniffConfigImpl", "notifrecipient-config dorsalin.db.DBNotifRecipientConfigImpl",
            "ftpserver-config dorsalin.db.DBFTPServerConfigImpl", "proxyd-socks4-config dorsalin.db.DBSocks4ProxydConfigImpl",
            "proxyd-ports-whitelist dorsalin.db.DBProxydPortsWhiteListConfigImpl", "aimallow-config dorsalin.db.DBAIMEnabledConfigImpl",
            "msnallow-config dorsalin.db.DBMSNEnabledConfigImpl", "yimallow-config dorsalin.db.DBYIMEnabledConfigImpl",
            "ipacl-config dorsalin.db.DBIPACLConfigImpl", "indexer dorsalin.search.IndexerImpl",
            "http:/ IndexPage", "http:/login LoginPage", "http:/logincmd LoginCmd", "http:/header HeaderPage",
            "http:/nav NavPage", "http:/footer FooterPage", "http:/home HomePage", "http:/participantselect ParticipantselectPage",
            "http:/allorgroup AllorgroupPage", "http:/admin_usermgmt AdminUsermgmtPage", "http:/admin_logging AdminLoggingPage",
            "http:/admin_contentblock AdminContentblockPage", "http:/admin_contentnotif AdminContentnotifPage",
            "http:/admin_userdir AdminUserdirPage", "http:/conflogstatus ConfigLogStatus", "http:/confaddloglist ConfigAddToLogList",
            "http:/confremoveloglist ConfigRemoveFromLogList", "http:/adminaddacct AdminAddAcctCmd", "http:/changepwd ChangePasswordCmd",
            "http:/contentblockrule ContentNotifBlockUpdate", "http:/contentnotifrule ContentNotifRuleUpdate",
            "http:/contentnotifemail ContentNotifEmailConfig", "http:/addfriendlyname AddFriendlyName",
            "http:/msnalias.ctt AdminAliasFormatCTTPage", "http:/policy.xml ExportPolicyPage", "http:/importpolicy AdminImportPolicyCmd",
            "http:/setlicense SetLicense", "http:/archive ArchivePage", "http:/search SearchPage",
            "http:/searchresult SearchresultPage", "http:/protocolselect ProtocolselectPage", "http:/reindex Reindex",
            "http:/removeconv RemoveConversation",
        };

        static UiServer()
        {
            TestEnv.Init();
            // The components framework/this.cs registers for the full mode that the pages and
            // commands use (Assembly.getComponents also builds listeners of other issues).
            ArrayList toStart = new ArrayList();
            foreach (string entry in Components)
            {
                string[] nt = entry.Split(' ');
                if (ComponentRegistry.get(nt[0]) != null)
                    continue;
                Type type = typeof(ComponentRegistry).Assembly.GetType(
                    (nt[0].StartsWith("http:") ? "dorsalin.httpd.ui." : "") + nt[1], true);
                object impl = Activator.CreateInstance(type);
                ComponentRegistry.add(nt[0], impl);
                if (impl is Startable)
                    toStart.Add(impl);
            }
            // The archive reads the feature configurations, and they read the archive back, so it
            // starts once they have.
            foreach (Startable s in toStart)
                if (!(s is dorsalin.proxy.archive.DBMsgArchive))
                    s.start();
            foreach (Startable s in toStart)
                if (s is dorsalin.proxy.archive.DBMsgArchive)
                    s.start();

            // The content notification and periodic report records are made by the background
            // service (issue 5); the pages and the policy export read them.
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try
            {
                try { db.getEmailNotif(); } catch (Exception) { db.newEmailNotif().setFreqqual("m").commit(); }
                try { db.getPeriodicReportNotif(); } catch (Exception) { db.newPeriodicReportNotif().commit(); }
            }
            finally
            {
                db.close();
            }

            // /setlicense reports the key to the key-distribution server; none listens here.
            if (ComponentRegistry.get("kd-client") == null)
            {
                KDClientImpl kd = new KDClientImpl();
                kd.configure("127.0.0.1", TestEnv.FreePort(), 1, 10, false);
                ComponentRegistry.add("kd-client", kd);
            }

            HttpdListener http = (HttpdListener)ComponentRegistry.get("http-server");
            if (http == null)
            {
                http = new HttpdListener();
                http.configure(ConfigurationImpl.load(
                    "<http-server><port>0</port><secure>false</secure><enabled>true</enabled>" +
                    "<basic-auth>false</basic-auth><realm>test</realm></http-server>"));
                ComponentRegistry.add("http-server", http);
                http.start();
            }
            Port = http.getLocalPort();
        }

        public class Reply
        {
            public string Status, Location, Cookie, Type, Body;
        }

        public static Reply Get(string path, string cookie = null)
        {
            return Send("GET " + path + " HTTP/1.0\r\n" + (cookie == null ? "" : "Cookie: " + cookie + "\r\n") + "\r\n");
        }

        /// <summary>Posts the form fields (name, value, name, value, ...) url-encoded.</summary>
        public static Reply Post(string path, string cookie, params string[] fields)
        {
            StringBuilder body = new StringBuilder();
            for (int i = 0; i < fields.Length; i += 2)
                body.Append(i == 0 ? "" : "&").Append(fields[i]).Append('=').Append(Uri.EscapeDataString(fields[i + 1]));
            return Send("POST " + path + " HTTP/1.0\r\n" + (cookie == null ? "" : "Cookie: " + cookie + "\r\n")
                + "Content-Type: application/x-www-form-urlencoded\r\nContent-Length: " + Encoding.UTF8.GetByteCount(body.ToString())
                + "\r\n\r\n" + body);
        }

        private static Reply Send(string request)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", Port))
            {
                NetworkStream s = client.GetStream();
                byte[] req = Encoding.UTF8.GetBytes(request);
                s.Write(req, 0, req.Length);
                MemoryStream all = new MemoryStream();
                s.ReadTimeout = 20000;
                s.CopyTo(all);
                string text = Encoding.UTF8.GetString(all.ToArray());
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
        }

        [Fact]
        public void PolicyExportedFromPolicyXmlIsImportedAgain()
        {
            UiServer.Get("/contentblockrule?protocol=aim&group=uigroup&name=uipolicy&value=uipolicyword", Admin);
            UiServer.Get("/confaddloglist?feature=permission&tpl=admin_permission&protocol=yim&alias=false&participant=uipolicyuser&always=false", Admin);
            UiServer.Get("/addfriendlyname?protocol=aim&participant=uipolicyaim&participantname=PolicyName", Admin);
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
        public void LicenseKeyEnteredStaysAsLicenseKeyDecides()
        {
            UiServer.Reply r = UiServer.Post("/setlicense", Admin, "license", "not-a-licence-key");
            Assert.Equal("/", r.Location);
            Assert.Equal("", LicenseKey.get());
            Assert.Contains("Evaluation software", UiServer.Get("/", Admin).Body);
        }
    }
}
