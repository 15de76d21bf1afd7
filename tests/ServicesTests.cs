using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.proxy.archive;
using dorsalin.proxy.core;
using dorsalin.util;
using Xunit;
using Buffer = dorsalin.util.Buffer;

namespace SecureIM.Tests
{
    /// <summary>
    /// The background service ("content-notif"), DNSHostUpdate and the archive's text replacement.
    /// Mail goes to a local SMTP receiver (Debian's python3-aiosmtpd) that stores it in a maildir.
    /// </summary>
    public class ServicesTests
    {
        public ServicesTests()
        {
            TestEnv.Init();
        }

        private static DBFeatureConfig feature(string name, bool enabled)
        {
            DBFeatureConfig c = (DBFeatureConfig)ComponentRegistry.get(name);
            c.setEnabled(enabled);
            return c;
        }

        private static DBMsgArchive archive()
        {
            feature("log-config", true);
            return (DBMsgArchive)ComponentRegistry.get("archive");
        }

        /// <summary>The program's service, without its 30-second thread.</summary>
        private static DBContentNotifService service()
        {
            DBContentNotifService s = (DBContentNotifService)ComponentRegistry.get("content-notif");
            s.stop();
            return s;
        }

        private static void withDB(Action<IMArchiveDB> f)
        {
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try { f(db); } finally { db.close(); }
        }

        private class SmtpReceiver : IDisposable
        {
            public readonly int Port = TestEnv.FreePort();
            private readonly string m_dir = TestEnv.NewFolder("maildir");
            private readonly Process m_process;

            public SmtpReceiver()
            {
                foreach (string d in new[] { "tmp", "new", "cur" })
                    Directory.CreateDirectory(Path.Combine(m_dir, d));
                ProcessStartInfo psi = new ProcessStartInfo("/usr/bin/python3",
                    "-m aiosmtpd -n -l 127.0.0.1:" + Port + " -c aiosmtpd.handlers.Mailbox " + m_dir);
                psi.UseShellExecute = false;
                m_process = Process.Start(psi);
                for (int i = 0; i < 100; i++)
                {
                    try { new TcpClient("127.0.0.1", Port).Close(); return; }
                    catch (SocketException) { Thread.Sleep(100); }
                }
                throw new Exception("aiosmtpd did not start");
            }

            public string Server { get { return "127.0.0.1:" + Port; } }

            /// <summary>The received mails, whole (headers and body), oldest first.</summary>
            public string[] Mails
            {
                get
                {
                    return Directory.GetFiles(Path.Combine(m_dir, "new")).Select(f => new FileInfo(f))
                        .OrderBy(f => f.LastWriteTimeUtc).Select(f => File.ReadAllText(f.FullName)).ToArray();
                }
            }

            public void Dispose()
            {
                try { m_process.Kill(); } catch (Exception) { }
            }
        }

        private static string rules(string name, params string[] keywords)
        {
            ContentNotifRuleColl coll = new ContentNotifRuleColl().add(new ContentNotifRule().setName(name).setKeywords(keywords));
            Buffer buf = Buffer.allocate();
            coll.write(buf);
            string s = Helper.toString(buf.flip().getRemaining());
            buf.done();
            return s;
        }

        [Fact]
        public void MatchingArchivedMessageIsMailedOnceAndOnlyWhileEnabled()
        {
            using (SmtpReceiver smtp = new SmtpReceiver())
            {
                DBFeatureConfig conf = feature("contentnotif-config", true);
                DBContentNotifService svc = service();
                DBMsgArchive a = archive();
                withDB(db => db.getEmailNotif().setServer(smtp.Server).setFrom("notif@svc.test").setTo("admin@svc.test")
                    .setSubject("svc content alert").setFreq(0).setFreqqual("m").setRules(rules("svcdrugs", "heroin", "cocaine")).commit());
                svc.background();

                a.send("msn", "svc-alice", "svc-bob", "got some HEROIN today", false);
                a.recv("msn", "svc-bob", "svc-alice", "svc innocent words", false);
                Thread.Sleep(1100);
                svc.background();
                svc.background();

                string mail = Assert.Single(smtp.Mails);
                Assert.Contains("Subject: svc content alert", mail);
                Assert.Contains("admin@svc.test", mail);
                Assert.Contains("[svcdrugs] msn svc-alice - svc-bob", mail);
                Assert.Contains("svc-alice: got some HEROIN today", mail);
                Assert.DoesNotContain("svc innocent words", mail);

                conf.setEnabled(false);
                a.send("msn", "svc-alice", "svc-bob", "cocaine while off", false);
                Thread.Sleep(1100);
                svc.background();
                conf.setEnabled(true);
                svc.background();
                Assert.Single(smtp.Mails);
            }
        }

        [Fact]
        public void PeriodicReportOfOneAccountIsMailedAtOnce()
        {
            using (SmtpReceiver smtp = new SmtpReceiver())
            {
                DBContentNotifService svc = service();
                DBMsgArchive a = archive();
                a.send("msn", "svc-carol", "svc-dave", "quarterly numbers", false);
                a.send("msn", "svc-erin", "svc-dave", "not about carol", false);
                int id = 0;
                withDB(db => {
                    db.getPeriodicReportNotif().setServer(smtp.Server).setFrom("report@svc.test").setSubject("svc report").setFreq(1).commit();
                    id = db.newPeriodicReportNotifUser().setProtocol("msn").setUserid("svc-carol").setEmailTo("boss@svc.test").commit().getID();
                });

                svc.runPeriodicReport(id);

                string mail = Assert.Single(smtp.Mails);
                Assert.Contains("Subject: svc report svc-carol", mail);
                Assert.Contains("boss@svc.test", mail);
                Assert.Contains("svc-carol: quarterly numbers", mail);
                Assert.DoesNotContain("not about carol", mail);
            }
        }

        [Fact]
        public void StaleSingleAcceptListenerIsClosedByTheBackgroundPass()
        {
            DBContentNotifService svc = service();
            ListenerImpl l = new ListenerImpl(0, "127.0.0.1", 1, null);
            l.startForOneConnection();
            int port = l.getLocalPort();
            Assert.True(port > 0);

            svc.background();
            svc.background();

            Assert.Throws<SocketException>(() => new TcpClient("127.0.0.1", port));
        }

        [Fact]
        public void DNSHostUpdatePointsServerNamesAtTheProxyInTheSetHostsFile()
        {
            string hosts = Path.Combine(TestEnv.Location, "hosts");
            File.WriteAllText(hosts, "127.0.0.1 localhost\n");
            string proxy = ComponentRegistry.getProxyIPAddress();

            DNSHostUpdate.initSMTPServer("old-smtp.svc.test");
            DNSHostUpdate.initPOP3Server("pop.svc.test");
            DNSHostUpdate.initSMTPServer("smtp.svc.test");
            Assert.Equal(new[] { "127.0.0.1 localhost", proxy + " pop.svc.test", proxy + " smtp.svc.test" },
                File.ReadAllLines(hosts).Select(line => string.Join(" ", line.Split('\t').Take(2))));

            DNSHostUpdate.cleanupSMTPServer();
            DNSHostUpdate.cleanupPOP3Server();
            Assert.Equal(new[] { "127.0.0.1 localhost" }, File.ReadAllLines(hosts));
        }

        [Fact]
        public void TextReplacementRuleRewritesWholeWordsWhileEnabled()
        {
            DBFeatureConfig conf = feature("txtreplace-config", true);
            DBMsgArchive a = archive();
            a.addTxtReplace(null, new RegexPatternValue(0, "svc-c++", "$1 code"));

            Assert.Equal("my $1 code and svc-c++x", a.replace("my SVC-C++ and svc-c++x"));
            conf.setEnabled(false);
            Assert.Equal("my svc-c++", a.replace("my svc-c++"));
            conf.setEnabled(true);
        }
    }
}
