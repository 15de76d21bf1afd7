using System;
using System.Linq;
using dorsalin.db;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>
    /// The two-file store through IMArchiveDBImpl, as the archive and the pages use it.
    /// </summary>
    public class DbTests
    {
        public DbTests()
        {
            TestEnv.Init();
        }

        private static T withDB<T>(Func<IMArchiveDB, T> f)
        {
            IMArchiveDB db = new IMArchiveDBImpl(false);
            try { return f(db); } finally { db.close(); }
        }

        [Fact]
        public void ConversationWithMessagesSurvivesReopenSortsAndIsRemoved()
        {
            string from = "dbtest-" + Guid.NewGuid().ToString("N");
            int[] ids = withDB(db => new[] { 7, 3 }.Select(count => {
                DBConversation c = (DBConversation)db.newConversation().setProtocol("msn").setFrom(from)
                    .setTo("peer" + count).setMessageCount(count).commit();
                db.newMessage(c.getID()).setSender(from).setMessage("first " + count).setTime(1).commit();
                db.newMessage(c.getID()).setSender("peer").setMessage("second " + count).setSecure(true).commit();
                return c.getID();
            }).ToArray());

            withDB(db => {
                DBConversation[] mine = db.getConversations().Where(c => c.getFrom() == from).ToArray();
                Array.Sort(mine, new DBConversationComparator().add("messageCount", true));
                // each committed message counts on top of the count set
                Assert.Equal(new[] { 5, 9 }, mine.Select(c => c.getMessageCount()));
                Assert.Equal(1, mine[0].getSecureMessageCount());
                DBMessage[] msgs = db.getMessages(ids[0]);
                Assert.Equal(new[] { "first 7", "second 7" }, msgs.Select(m => m.getMessage()));
                Assert.True(msgs[1].isSecure());
                db.remove(ids[0]);
                return 0;
            });

            Assert.Equal(new[] { ids[1] }, withDB(db => db.getConversations().Where(c => c.getFrom() == from).Select(c => c.getID()).ToArray()));
        }

        [Fact]
        public void LoginAccountAclContentRuleAndFeatureListRoundTrip()
        {
            string user = "acct-" + Guid.NewGuid().ToString("N");
            int ruleId = 0, acctId = 0, flagId = 0;
            withDB(db => {
                acctId = db.newLoginAcct().setUserID(user).setPassword("pw").commit().getID();
                db.newFeatureEnabled(acctId, DBLinkConst.t_DBLoginACLEnabled).setEnabled(false).commit();
                db.newFeatureMember(acctId, DBLinkConst.t_DBLoginACLMember).setProtocol("aim").setUserid("buddy").setEnabled(true).commit();
                ruleId = db.newContentRule().setProtocol("all").setName(user).setValue("secret").setGroup("sales").commit().getID();
                flagId = db.newFeatureEnabled(DBLinkConst.t_DBTxtReplaceEnabled).setEnabled(true).commit().getID();
                db.newFeatureMember(flagId, DBLinkConst.t_DBLogListMember).setProtocol("msn").setUserid(user).setEnabled(false).commit();
                return 0;
            });

            withDB(db => {
                DBLoginAcct acct = db.getLoginAccts().Single(a => a.getUserID() == user);
                Assert.Equal("pw", acct.getPassword());
                Assert.False(db.getFeatureEnabled(acctId, DBLinkConst.t_DBLoginACLEnabled).isEnabled());
                DBIFeatureMember acl = db.getFeatureMembers(acctId, DBLinkConst.t_DBLoginACLMember).Single();
                Assert.Equal("aim:buddy:True", acl.getProtocol() + ":" + acl.getUserid() + ":" + acl.isEnabled());

                DBContentRule rule = db.getContentRules().Single(r => r.getName() == user);
                Assert.Equal("all:secret:sales", rule.getProtocol() + ":" + rule.getValue() + ":" + rule.getGroup());
                Assert.Equal(ruleId, rule.getID());

                DBIFeatureMember never = db.getFeatureMembers(flagId, DBLinkConst.t_DBLogListMember).Single();
                Assert.False(never.isEnabled());
                db.remove(ruleId);
                return 0;
            });
            Assert.DoesNotContain(withDB(db => db.getContentRules()), r => r.getID() == ruleId);
        }

        [Fact]
        public void SniffAndLocalIpLockKeepTheirOwnFlags()
        {
            withDB(db => {
                db.newFeatureEnabled(DBLocalIPLockEnabled.TYPE).setEnabled(true).commit();
                db.newFeatureEnabled(DBSniffEnabled.TYPE).setEnabled(false).commit();
                Assert.IsType<DBSniffEnabled>(db.getFeatureEnabled(DBSniffEnabled.TYPE));
                Assert.IsType<DBLocalIPLockEnabled>(db.getFeatureEnabled(DBLocalIPLockEnabled.TYPE));
                return 0;
            });
        }

        [Fact]
        public void StoreRefusesSecondOpenAndInvalidIds()
        {
            DBImpl store = new DBImpl(false);
            store.open();
            try
            {
                Assert.Throws<Exception>(() => store.open());
                Assert.Throws<Exception>(() => store.getRObject(store.getRoot() + 3));
                store.close();
            }
            finally
            {
                store.close();
            }
        }
    }
}
