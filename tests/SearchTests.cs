using System;
using System.Collections;
using System.IO;
using System.Text;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.httpd;
using dorsalin.httpd.ui;
using dorsalin.proxy.archive;
using dorsalin.search;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>
    /// Archive search: messages archived through the archive are indexed by the "indexer" and found
    /// by the /searchresult page; /reindex rebuilds the index from the archive.
    /// </summary>
    public class SearchTests
    {
        private static readonly object s_lock = new object();
        private static DBMsgArchive s_archive;
        private static string s_tag;

        public SearchTests()
        {
            TestEnv.Init();
            lock (s_lock)
            {
                if (s_archive != null)
                    return;
                s_tag = "srch" + Guid.NewGuid().ToString("N").Substring(0, 8);
                if (ComponentRegistry.get("indexer") == null)
                    ComponentRegistry.add("indexer", new IndexerImpl());
                foreach (object[] c in new object[][] {
                    new object[] { "log-config", new DBLogConfigImpl() },
                    new object[] { "contentpolicy-config", new DBContentPolicyConfigImpl() },
                    new object[] { "presence-config", new DBPresenceConfigImpl() },
                    new object[] { "socialnetwork-config", new DBSocialNetworkConfigImpl() },
                    new object[] { "alwayscountmsgs-config", new DBAlwaysCountMsgsConfigImpl() },
                    new object[] { "indexer-config", new DBIndexerConfigImpl() } })
                {
                    if (ComponentRegistry.get((string)c[0]) == null)
                    {
                        ComponentRegistry.add((string)c[0], c[1]);
                        ((DBFeatureConfigImpl)c[1]).start();
                    }
                }
                s_archive = ComponentRegistry.get("archive") as DBMsgArchive;
                if (s_archive == null)
                {
                    s_archive = new DBMsgArchive();
                    ComponentRegistry.add("archive", s_archive);
                    s_archive.start();
                }
                ((DBFeatureConfig)ComponentRegistry.get("indexer-config")).setEnabled(true);
                s_archive.send("msn", s_tag + "alice", s_tag + "bob", "hello brave new world", false);
                s_archive.recv("msn", s_tag + "bob", s_tag + "alice", "the world is far away from any hello", false);
                s_archive.send("aim", s_tag + "carol", s_tag + "dave", "hello carol here", false);
            }
        }

        private static string search(string user, string query, string protocol, string participant,
                                     DateTime from, DateTime to)
        {
            Hashtable p = new Hashtable();
            p["query"] = query;
            p["protocol"] = protocol;
            p["participant"] = participant;
            p["fy"] = "" + from.Year; p["fm"] = "" + (from.Month - 1); p["fd"] = "" + (from.Day - 1);
            p["ty"] = "" + to.Year; p["tm"] = "" + (to.Month - 1); p["td"] = "" + (to.Day - 1);
            StringBuilder buf = new StringBuilder();
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try { new SearchresultPage().processRequest(db, "/searchresult", "", user, p, buf); }
            finally { db.close(); }
            return buf.ToString();
        }

        private static string search(string user, string query, string protocol, string participant)
        {
            return search(user, query, protocol, participant, new DateTime(2000, 1, 1), DateTime.Now.AddDays(1));
        }

        private static int count(string page)
        {
            int i = page.IndexOf("Search Results (&nbsp;") + "Search Results (&nbsp;".Length;
            return int.Parse(page.Substring(i, page.IndexOf("&nbsp;)", i) - i));
        }

        [Fact]
        public void ArchivedMessagesAreFoundByWordPhraseProtocolParticipantAndDate()
        {
            string page = search("admin", "hello", "all", s_tag);
            Assert.Equal(3, count(page));
            Assert.Contains("hello brave new world", page);

            // a phrase: its words within three positions, not just both present
            page = search("admin", "Hello World", "all", s_tag);
            Assert.Equal(1, count(page));
            Assert.Contains("hello brave new world", page);

            Assert.Equal(1, count(search("admin", "hello", "aim", s_tag)));
            Assert.Equal(2, count(search("admin", "", "msn", s_tag + "BO")));
            Assert.Equal(0, count(search("admin", "hello", "all", s_tag, new DateTime(2000, 1, 1), DateTime.Now.AddDays(-1))));
        }

        [Fact]
        public void LoginAccountSeesOnlyWhatItsACLAllows()
        {
            string viewer = s_tag + "viewer";
            s_archive.addLoginAcct(viewer, "0");
            s_archive.getLoginAcctACL(viewer).addToAlwaysList(new AccountID("aim", s_tag + "dave"));
            string page = search(viewer, "hello", "all", s_tag);
            Assert.Equal(1, count(page));
            Assert.Contains("hello carol here", page);
            // a user without a login account sees nothing
            Assert.Equal(0, count(search(s_tag + "nobody", "hello", "all", s_tag)));
        }

        [Fact]
        public void ReindexRebuildsRemovedIndexAndRemovedConversationLeavesIt()
        {
            Directory.Delete(ComponentRegistry.getIndexLocation(), true);
            // an empty query (every participant) answers, with no index to search
            Assert.Equal(0, count(search("admin", "", "all", "")));
            Assert.Throws<RedirectException>(() =>
                new Reindex().processRequest("/reindex", "", "admin", new Hashtable(), null));
            Assert.Equal(3, count(search("admin", "", "all", s_tag)));

            s_archive.send("yim", s_tag + "erin", s_tag + "frank", "goodbye", false);
            Assert.Equal(1, count(search("admin", "goodbye", "all", s_tag)));
            s_archive.removeConversation(s_archive.getConversationIDs("yim", s_tag + "erin")[0]);
            Assert.Equal(0, count(search("admin", "goodbye", "all", s_tag)));
        }
    }
}
