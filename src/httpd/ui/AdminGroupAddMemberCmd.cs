/*
 * Admin-only command that adds one account, or every member of another group, to a group. It
 * updates both the database and the archive lookup cache, then redirects with the group name
 * appended as lastname.
 */
using dorsalin.db;
using dorsalin.framework;
using dorsalin.net;
using dorsalin.util;
using dorsalin.proxy;
using dorsalin.proxy.core;
using System;
using System.Collections;

namespace dorsalin.httpd.ui
{
	public class AdminGroupAddMemberCmd : BaseCmd
	{
        public override bool isAdminCmd()
        {
            return true;
        }

        public override void processRequest(string uri, string request, string user, Hashtable param, Connection output)
        {
            ConfigurationMap conf = new ConfigurationMap(param);
            int grid = conf.get("group").getInt();
            string protocol = conf.get("protocol","").getString();
            string tpl = conf.get("tpl","admin_groups").getString();

            string member = conf.get("participant","").getString();
            string aliasMember = conf.get("aliasparticipant","").getString();
            bool isAlias = conf.get("alias").getBoolean();
            // The alias flag chooses which form field, aliasparticipant or participant, supplies
            // the member name.
            string sendMember = (isAlias? aliasMember: member);

            string res = add(null, grid, protocol, sendMember);
            // add returns null when nothing resolved to an account, and then no lastname parameter
            // is appended.
            if (res!=null)
                tpl = tpl+"&lastname="+Helper.urlParamEncode(res);

            throw new RedirectException("/?tpl="+tpl);
	    }

        /// <summary>
        /// protocol must not be null, because Equals is called on it before the null check. When
        /// protocol equals the group constant, member is read as a group name and expands to that
        /// group's accounts. Otherwise a non-empty protocol and member give one account with the
        /// userid lowercased, so 'UserA' becomes 'usera'. Returns the target group's name, or null
        /// when no ids resolved.
        /// </summary>
        public static string add(IMArchiveDB db, int grid, string protocol, string member)
        {
            bool inputDbNull = (db==null);
            string groupName = null;

            AccountID[] ids = null;
            if (protocol.Equals(Constants.PROTO_GROUP))
            {
                ids = LookupCapability.cArchive().getMembersOfGroup(member);
            }
            else if (protocol!=null && protocol.Length>0 &&
                     member!=null && member.Length>0)
            {
                member = member.ToLower();
                ids = new AccountID[1];
                ids[0] = new AccountID(protocol,member);
            }

            if (ids!=null && ids.Length>0)
            {
                if (inputDbNull)
                    db = new IMArchiveDBImpl(false);
                try
                {
                    DBGroup group = db.getGroup(grid);
                    groupName = group.getName();
                    for(int i=0;i<ids.Length;i++)
                    {
                        string prot = ids[i].getProtocol();
                        string userid = ids[i].getUserid();
                        // Accounts the cache already lists in the group are skipped, so duplicates
                        // are not added. Each new one gets a user row if needed, then a membership
                        // row, then a cache entry.
                        if (!LookupCapability.cArchive().isMemberOfGroup(groupName,prot,userid))
                        {
                            int uid = LookupCapability.cArchive().ensureUserExists(db,prot,userid);
                            db.addMember(grid, uid);
                            LookupCapability.cArchive().addMemberToGroup(groupName,prot,userid);
                        }
                    }
                }
                finally
                {
                    // Only a connection opened here is closed; a caller-supplied db stays open.
                    if (inputDbNull) db.close();
                }
            }

            return groupName;
        }
	}
}
