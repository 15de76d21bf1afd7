using System;
using System.IO;
using dorsalin.framework;
using dorsalin.proxy;
using dorsalin.proxy.archive;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>
    /// Archive search through the web UI: messages archived through the archive are indexed by
    /// the "indexer" and found by /searchresult; /reindex rebuilds the index from the archive.
    /// </summary>
    public class SearchTests
    {
        private static readonly string Admin = UiServer.Admin();
        private static readonly string Tag = "srch" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private static readonly MsgArchive Archive = archive();

        private static MsgArchive archive()
        {
            MsgArchive a = LookupCapability.cArchive();
            UiServer.Feature("indexer").setEnabled(true);
            a.send("msn", Tag + "alice", Tag + "bob", "hello brave new world", false);
            a.recv("msn", Tag + "bob", Tag + "alice", "the world is far away from any hello", false);
            a.send("aim", Tag + "carol", Tag + "dave", "hello <carol> here", false);
            return a;
        }

        private static string search(string cookie, string query, string protocol, string participant,
                                     DateTime from, DateTime to)
        {
            return UiServer.Get("/?tpl=searchresult&query=" + Uri.EscapeDataString(query) + "&protocol=" + protocol
                + "&participant=" + participant + "&fy=" + from.Year + "&fm=" + (from.Month - 1) + "&fd=" + (from.Day - 1)
                + "&ty=" + to.Year + "&tm=" + (to.Month - 1) + "&td=" + (to.Day - 1), cookie).Body;
        }

        private static string search(string cookie, string query, string protocol, string participant)
        {
            return search(cookie, query, protocol, participant, new DateTime(2000, 1, 1), DateTime.Now.AddDays(1));
        }

        private static int count(string page)
        {
            int i = page.IndexOf("Search Results (&nbsp;") + "Search Results (&nbsp;".Length;
            return int.Parse(page.Substring(i, page.IndexOf("&nbsp;)", i) - i));
        }

        [Fact]
        public void ArchivedMessagesAreFoundByWordPhraseProtocolParticipantAndDate()
        {
            string page = search(Admin, "hello", "all", Tag);
            Assert.Equal(3, count(page));
            Assert.Contains("hello &lt;carol&gt; here", page);

            // a phrase: its words within three positions, not just both present
            page = search(Admin, "Hello World", "all", Tag);
            Assert.Equal(1, count(page));
            Assert.Contains("hello brave new world", page);

            Assert.Equal(1, count(search(Admin, "hello", "aim", Tag)));
            Assert.Equal(2, count(search(Admin, "", "msn", Tag + "BO")));
            Assert.Equal(0, count(search(Admin, "hello", "all", Tag, new DateTime(2000, 1, 1), DateTime.Now.AddDays(-1))));
        }

        [Fact]
        public void LoginAccountSeesOnlyWhatItsACLAllows()
        {
            UiServer.Get("/conflogstatus?status=True&feature=loginaccts&tpl=admin_deployment", Admin);
            try
            {
                UiServer.Post("/adminaddacct", Admin, "userid", Tag + "viewer", "password", "pw", "verifypwd", "pw");
                string viewer = UiServer.Login(Tag + "viewer", "pw");
                Assert.Equal(0, count(search(viewer, "hello", "all", Tag)));
                UiServer.Get("/confaddloglist?feature=adminacctacl&user=" + Tag + "viewer&tpl=admin_useracl"
                    + "&protocol=aim&alias=false&participant=" + Tag + "dave&always=true", Admin);
                string page = search(viewer, "hello", "all", Tag);
                Assert.Equal(1, count(page));
                Assert.Contains("carol", page);
            }
            finally
            {
                UiServer.Get("/conflogstatus?status=False&feature=loginaccts&tpl=admin_deployment", Admin);
            }
        }

        [Fact]
        public void ReindexRebuildsRemovedIndexAndRemovedConversationLeavesIt()
        {
            Directory.Delete(ComponentRegistry.getIndexLocation(), true);
            // an empty query (every participant) answers, with no index to search
            Assert.Equal(0, count(search(Admin, "", "all", "")));
            Assert.Equal("/?tpl=search", UiServer.Get("/reindex", Admin).Location);
            Assert.Equal(3, count(search(Admin, "", "all", Tag)));

            Archive.send("yim", Tag + "erin", Tag + "frank", "goodbye", false);
            Assert.Equal(1, count(search(Admin, "goodbye", "all", Tag)));
            UiServer.Get("/removeconv?recvid=" + Archive.getConversationIDs("yim", Tag + "erin")[0], Admin);
            Assert.Equal(0, count(search(Admin, "goodbye", "all", Tag)));
        }
    }
}
