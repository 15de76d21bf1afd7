/*
 * Keeps the state and default behaviour that protocol agents share. Setters store the login
 * details and the callback, and each returns the agent so calls can be chained. Single and batch
 * sends both go to the subclass's abstract sendIMMsgs with the default retry and pause values.
 * Presence events update a buddy table, pass the event to the callback and write a presence log
 * line. Both loggers are created on first use and named after the protocol, which comes from the
 * concrete type's namespace.
 */
using System;
using System.Collections;
using System.Management;

using dorsalin.util;
using dorsalin.log;

namespace dorsalin.agent {
    public abstract class BaseIMAgent : LogCapability, IMAgent {
        /// <summary>
        /// Set in the constructor to an IMDefaultCallback around this agent, so events have a
        /// receiver even if setCallback is never called.
        /// </summary>
        protected IMCallback m_callback;
        protected string m_userid;
        protected string m_password;
        protected string m_protocol;
        protected string m_loginHost;
        /// <summary>
        /// Zero means unset; MSNAgent.getLoginPort sees zero and falls back to its built-in port.
        /// </summary>
        protected int m_loginPort = 0;
        /// <summary>
        /// Sends each string in iter to one recipient; the public sendIMMsg and sendIMMsgs
        /// overloads fill retryCount and pauseTime from the virtual defaults below.
        /// </summary>
        protected abstract void sendIMMsgs(string to, ArrayList iter, int retryCount, int pauseTime);
        /// <summary>
        /// Buddy id to BuddyInfo, filled by buddyInfo and buddyStatus; the presence of a key is
        /// what isBuddy tests.
        /// </summary>
        protected Hashtable m_buddyMap = new Hashtable();
        private Logger archiveLog;
        private Logger presenceLog;

        public BaseIMAgent() {
            m_callback = new IMDefaultCallback(this);
        }

        public IMAgent setCallback(IMCallback callback) { m_callback = callback; return this; }

        public IMCallback getCallback() { return m_callback; }

        public IMAgent setUserID(string userid) { m_userid = userid; return this; }
        public IMAgent setLoginHost(string host) { m_loginHost = host; return this; }
        public IMAgent setLoginPort(int port) { m_loginPort = port; return this; }

        public IMAgent setPassword(string password) { m_password = password; return this; }

        public string getUserID() { return m_userid; }

        public string getProtocol() {
            if(m_protocol == null) { 
                // Cached after the first call: takes the next-to-last dot-separated part of the
                // runtime type's full name and upper-cases it, so dorsalin.agent.msn.MSNAgent
                // gives MSN.
                string[] a = Helper.split(GetType().FullName, ".");
                m_protocol = a[a.Length - 2].ToUpper();
            }
            return m_protocol;
        }

        public abstract IMAgent login();

        public abstract IMAgent logout();

        public abstract string getLoginHost();

        public abstract int getLoginPort();

        public IMAgent sendIMMsg(string to, string msg) {
            ArrayList a = new ArrayList();
            // A single message is wrapped in a one-element list so it takes the same path as a
            // batch.
            a.Add(msg);
            sendIMMsgs(to, a, getDefaultRetryCount(), getDefaultMsgPauseTime());
            return this;
        }

        public IMAgent sendIMMsgs(string to, ArrayList iter) {
            sendIMMsgs(to, iter, getDefaultRetryCount(), getDefaultMsgPauseTime());
            return this;
        }

        protected virtual int getDefaultMsgPauseTime() {
            // Milliseconds; MSNAgent sleeps this long between consecutive messages of a batch but
            // not before the first.
            return 500;
        }

        protected virtual int getDefaultRetryCount() {
            return 1;
        }

        public virtual bool isBuddy(string userid) { 
            // True only for ids reported by buddyInfo or buddyStatus and not removed since;
            // Hashtable string keys compare case-sensitively, so ids that differ only in case are
            // different buddies.
            return m_buddyMap[userid] != null; 
        }
        public virtual IMAgent addBuddy(string userid) { throw new System.Exception("not implemented"); }
        public virtual IMAgent removeBuddy(string userid) { throw new System.Exception("not implemented"); }
        public virtual IMAgent acceptBuddy(string userid) { throw new System.Exception("not implemented"); }
        public virtual IMAgent getFriendlyNameForBuddy(string[] buddyList) { return this; }

        public virtual IMAgent setStatus(IMStatus status) { throw new System.Exception("not implemented"); }
        public virtual IMStatus getStatus() { throw new System.Exception("not implemented"); }

        public void logMessage(string from, string to, string msg) {
            if(archiveLog == null) {
                // Created on first use and named msgarchive. plus the protocol, e.g.
                // msgarchive.MSN; each entry reads "from -> to : msg".
                archiveLog = LogCapability.log("msgarchive." + getProtocol());
            }
            archiveLog.info(from + " -> " + to + " : " + msg);
        }

        private void logPresence(string buddy, string status) {
            if(presenceLog == null) {
                presenceLog = LogCapability.log("presence." + getProtocol());
            }
            // Each entry is the agent's own user id, then the buddy, then the status, separated by
            // spaces.
            presenceLog.info(m_userid + " " + buddy + " " + status);
        }

        public virtual void buddyInfo(string buddy, string friendlyName, string status) {
            // Replaces any stored entry with a fresh BuddyInfo, then tells the callback and logs
            // the status, in that order.
            BuddyInfo info = new BuddyInfo(buddy, friendlyName, status);
            m_buddyMap[buddy] = info;
            m_callback.buddyInfo(buddy, friendlyName, status);
            logPresence(buddy, status);
        }

        public virtual void buddyStatus(string buddy, string status) {
            // An existing entry keeps its friendly name and only its status changes; an unknown
            // buddy gets a new entry with a null friendly name.
            BuddyInfo info = (BuddyInfo)m_buddyMap[buddy];
            if(info == null) { 
                info = new BuddyInfo(buddy, null, status);
                m_buddyMap[buddy] = info;
            } else {
                info.status = status;
            }
            m_callback.buddyStatus(buddy, status);
            logPresence(buddy, status);
        }

        public virtual IMAgent sendPing() {
            return this;
        }

        public virtual IMAgent endChat(string buddyID) {
            return this;
        }
    }
}
