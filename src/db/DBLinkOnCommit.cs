using dorsalin.log;
using dorsalin.util;
using dorsalin.framework;

namespace dorsalin.db
{
    /// <summary>Once a commit occurs for a conversation or a message, we would want to be able to
    /// do certain admin stuff, like creating a link in the Link Table.
    /// This class is an example of a callback object that messages and conversations
    /// could use.</summary>
    public class DBLinkOnCommit : LogCapability, DBCommitCallback
    {
        private IMArchiveDB db;
        private int parentID;
        /// <summary>
        /// Shared by all instances, because the field is static.
        /// </summary>
        private static TimeOffset s_time;

        /// <summary>
        /// parentID is the conversation or presence that the committed child is linked to.
        /// </summary>
        public DBLinkOnCommit(IMArchiveDB db, int parentID)
        {
            this.db = db;
            this.parentID = parentID;
            if (s_time != null)
            {
                s_time = (TimeOffset) ComponentRegistry.get("time-offset");
            }
        }


        public virtual void commitDone(AppDBObject obj)
        {
            // Every committed object is linked under the parent first, whatever its type.
            db.getDB().createLink(parentID, obj.getType(), obj.getID());
            if (obj is DBMessage)
            {
                // A committed message adds one to the conversation's count, adds one to the secure
                // count if it is secure, and moves the end time to the message time. It then
                // commits the conversation.
                DBMessage message = (DBMessage) obj;
                DBConversation conversation = db.getConversation(parentID);
                conversation.setMessageCount(conversation.getMessageCount() + 1);
                if (message.isSecure())
                {
                    conversation.setSecureMessageCount(conversation.getSecureMessageCount() + 1);
                }
                conversation.setEndTime(message.getTime());
                conversation.commit();
            }

            if (obj is DBPresenceStatus)
            {
                // A committed presence status adds one to the presence count and sets the end
                // time, then commits the presence.
                DBPresenceStatus presenceStatus = (DBPresenceStatus) obj;
                DBPresence presence = db.getPresence(parentID);
                presence.setCount(presence.getCount() + 1);
                presence.setEndTime(presenceStatus.getTime());
                presence.commit();
            }
        }
    }
}
