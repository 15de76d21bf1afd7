/*
 * Records message traffic only as log lines. send and recv each write one info line with the
 * direction, plain or secure, protocol, both ends and the text, and return true. The longer status
 * overload logs presence changes. Every lookup returns an empty array, zero, false or null, and
 * the remove, policy, friendly-name and setter methods do nothing, so callers never get stored
 * data back.
 */
using System.Collections;
using dorsalin.log;
using dorsalin.db;
using dorsalin.util;
using dorsalin.framework;
using dorsalin.proxy.core;

namespace dorsalin.proxy.archive
{
    public class LogMsgArchive : LogCapability
    {
        public bool send(string protocol, string from, string to, string msg, bool enc)
        {
            // "plain " carries a trailing space so it is as long as "secure" and the log columns
            // line up.
            log().info("send "+(enc?"secure":"plain ")+" ("+protocol+"): "+from+"->"+to+" : "+msg);

            // Nothing is stored here, so there is no failure path and the result is always true.
            return true;
        }
        
        public bool recv(string protocol, string from, string to, string msg, bool enc)
        {
            log().info("recv "+(enc?"secure":"plain ")+" ("+protocol+"): "+from+"->"+to+" : "+msg);

            return true;
        }

        public void status(string protocol, string identifiedBy, string buddyID, string s)
        {
            // Defaults to an empty description with standard set to true; buddyID travels on as
            // userid, which the longer overload does not write out.
            status(protocol, identifiedBy, buddyID, s, "", true);
        }
        
        public void status(string protocol, string identifiedBy, string userid, 
                           string status, string desc, bool standard)
        {
            // Only identifiedBy, standard, status and desc reach the log; protocol and userid are
            // dropped.
            log().info("status (" + identifiedBy + ") : " 
                       + standard + ", " + status + ", " + desc);
        }
        
        public void removeConversation(int id)
        {
        }
        
        public void removePresence(int id)
        {
        }

        public string[] getContacts(string protocol, string userid)
        {
            // An empty array rather than null lets callers loop over the result without a null
            // check.
            return new string[0];
        }

        public string[] getContactOf(string protocol, string userid)
        {
            return new string[0];
        }

        public int getPresenceID(string protocol, string userid)
        {
            return 0;
        }

        public void removeFileTransfers(int[] id)
        {
        }

        public void removeEmail(int id)
        {
            // Wraps the single id in a one-element array so single and batch removal share
            // removeEmails.
            int[] i = {id};
            removeEmails(i);
        }

        public void removeEmails(int[] id)
        {
        }

        public int[] getConversationIDs(string protocol, string userid)
        {
            return new int[0];
        }

        //
        // control policies
        //

        public void cpStrictSecEnabled(string protocol, string from, string to, bool status)
        {}

        public void cpStrictSecDisabled(string protocol, string from, string to, bool status)
        {}

        public void cpArchiveEnabled(string protocol, string from, string to, bool status)
        {}

        public void cpArchiveDisabled(string protocol, string from, string to, bool status)
        {}

        public ConvInfo getConvInfo(string protocol, string from, string to)
        {
            // Callers must cope with a null ConvInfo.
            return null;
        }

        public bool isPresenceLogEnabled()
        {
            return false;
        }

        public bool isSocialNetworkLogEnabled()
        {
            return false;
        }

        public void setPresenceLogEnabled(bool b)
        {
        }

        public void setSocialNetworkLogEnabled(bool b)
        {
        }

        public void addFriendlyName(string protocol, string userid, string name)
        {
        }

        public void removeFriendlyName(string protocol, string userid)
        {
        }

        public string getFriendlyName(string protocol, string userid)
        {
            return null;
        }

        public string getIDAndFriendlyName(string protocol, string userid)
        {
            return getIDAndFriendlyName(protocol, userid, false);
        }

        public string getIDAndFriendlyName(string protocol, string userid, bool both)
        {
            // getFriendlyName in this class returns null, so the userid branch below is the one
            // taken.
            string friendlyName = getFriendlyName(protocol, userid);
            if (friendlyName != null)
            {
                // With a friendly name "Desk" and userid "d1", both=false gives "Desk" and
                // both=true gives "Desk (d1)".
                return both == false ? friendlyName : friendlyName + " (" + userid + ")";
            }
            return userid;
        }

        // config parameters

        public void setProperty(string name, string value)
        {
        }

        public string getProperty(string name)
        {
            return null;
        }

        // framework methods

        public Hashtable getFriendlyNameMap()
        {
            return null;
        }
    }
}
