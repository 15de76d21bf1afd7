/*
 * Runs the agent over one notification connection plus one switchboard connection per chat
 * partner, each driven by a QueueDispatcherThread. Login exchanges version PDUs and follows any
 * server redirect by recursing on a fresh connection. It then gets a ticket over HTTPS through
 * MSNHttpsAuth, syncs contacts, goes online and starts pings. Sending looks up or opens the
 * recipient's switchboard in m_sbMap, keyed by lower-cased id, and invitations from others
 * register there too. logout, endChat and disconnected dispose switchboards and drop them from the
 * map, and status and buddy calls use the notification thread that login creates.
 */
using System;
using System.Collections;

using dorsalin.util;
using dorsalin.log;
using dorsalin.proxy.pdu.msnpdu;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.agent.msn {
    public class MSNAgent : BaseIMAgent, IMAgent {
        /// <summary>
        /// Lower-cased buddy id to that buddy's switchboard thread; entries come from
        /// getSwitchboard and gotSwitchboardInvite.
        /// </summary>
        private Hashtable m_sbMap = new Hashtable();
        /// <summary>
        /// Assigned by setStatus only after sendrecv returns, so it stays null until the first
        /// status change at login.
        /// </summary>
        private IMStatus m_status;
        /// <summary>
        /// Notification-server dispatcher: built on the first login and replaced when the server
        /// redirects.
        /// </summary>
        private QueueDispatcherThread notifT=null;

        public override string getLoginHost() { 
            if(m_loginHost != null) { return m_loginHost; }
            return "messenger.hotmail.com";
        }
 
        public override int getLoginPort() { 
            if(m_loginPort != 0) { return m_loginPort; }
            return 1863;
        }
 
        private string m_passportHost;
        private int m_passportPort = 0;

        public MSNAgent setPassportHost(string host) { m_passportHost = host; return this; }
        public MSNAgent setPassportPort(int port) { m_passportPort = port; return this; }

        public string getPassportHost() {
            if(m_passportHost != null) { return m_passportHost; }
            return "nexus.passport.com";
        }

        public int getPassportPort() {
            if(m_passportPort != 0) { return m_passportPort; }
            return 443;
        }

        public override IMAgent logout() {
            // Loops over a copy of the keys, so the map can change during dispose without breaking
            // the loop; each dispose failure is ignored so the remaining switchboards are still
            // closed.
            object[] keys = new object[m_sbMap.Keys.Count];
            m_sbMap.Keys.CopyTo(keys, 0);
            for(int j=0; j<keys.Length; j++) {
                QueueDispatcherThread bT = (QueueDispatcherThread)m_sbMap[keys[j]];
                try {
                    bT.dispose();
                } catch (Exception) {
                }
            }
            m_sbMap.Clear();
            try {
                // The Disconnect is flushed before disposal; if notifT was never created the
                // exception is swallowed like any other.
                notifT.sendPDU(new dorsalin.proxy.pdu.msnpdu.Disconnect()).flush().dispose();
            } catch (Exception) {
            }
            return this;
        }

        public override IMAgent login() {
            try {
                return doLogin();
            } catch(Exception e) {
                // The callback hears the failure through its message text, and the exception is
                // then rethrown unchanged.
                m_callback.loginFailed(e.Message);
                throw;
            }
        }

        private IMAgent doLogin() {
            // A repeat login reuses the existing notification thread; only the first login or a
            // redirect builds a new one.
            if(notifT == null) {
                notifT = new QueueDispatcherThread("notif:" + m_userid, this, new MSNConnection(this, true).setHost(getLoginHost()).setPort(getLoginPort()));
            }
            // Marks the login phase; it is switched off only after the server accepts the ticket.
            notifT.setAuthState(true);
            notifT.initialize();
            notifT.sendrecv(new dorsalin.proxy.pdu.msnpdu.Version());
            notifT.sendrecv(new CosnumerVersion().setUserid(m_userid));

            // Waits for either a UserAuth reply or a redirect to another notification server.
            PDU ret = notifT.sendrecv(new UserAuth().setArgs("TWN I " + m_userid), typeof(UserAuth).FullName, typeof(NotificationServerRedirect).FullName);

            if(ret is NotificationServerRedirect) {
                NotificationServerRedirect nsr = (NotificationServerRedirect)ret;
                SockAddress addr = new SockAddress(nsr.getSocketAddress());
                // The current connection is disposed, a new one is built to the redirect address,
                // and the whole sequence from the version exchange onward runs again against it.
                notifT.dispose();
                notifT = new QueueDispatcherThread("notif", this, new MSNConnection(this, true).setHost(addr.host).setPort(addr.port));
                return doLogin();
            }

            string line = ((UserAuth)ret).getArgs();
            // The challenge is everything from lc= to the end of the arguments, e.g. arguments
            // "TWN S lc=X,id=Y" give "lc=X,id=Y"; if lc= is absent IndexOf returns -1 and
            // Substring throws.
            int i = line.IndexOf("lc=");
            string nonce = line.Substring(i);

	        MSNHttpsAuth httpsAuth = new MSNHttpsAuth(getPassportHost(), getPassportPort()); 
	        string authString = httpsAuth.getAuth(m_userid, m_password, nonce);

            UserAuth authAns = (UserAuth)notifT.sendrecv(new UserAuth().setArgs("TWN S " + authString));
            // Any reply that doesn't start with OK ends login with LoginFailed, which carries the
            // reply text.
            if(!authAns.getArgs().StartsWith("OK")) {
                throw new MSNException.LoginFailed(m_userid, authAns.getArgs());
            }

	        notifT.setAuthState(false);

            // The contact sync is sent without waiting for a reply, while the status change waits
            // for one; pings start only once the session is authenticated and online.
            syncContactList();
            setStatus(IMStatus.ONLINE);

	        notifT.startPeriodicPingMsgs();

            m_callback.loginSuccessful();
            return this;
        }

        private IMAgent syncContactList() {
            notifT.sendPDU(new SyncContactList());
            return this;
        }

        public override IMAgent setStatus(IMStatus imstatus) { 
            // The generic status is translated through the protocol status map before it is sent.
            string status = (string)dorsalin.proxy.msn.MSNConstants.IM_MSN_STATUSMAP.get(imstatus);
            notifT.sendrecv(new ChangeStatus().setStatus(status));
            m_status = imstatus;
            return this;
        }

        public override IMAgent addBuddy(string userid) { 
            // Adding takes two round trips, first the contact list and then the allow list, each
            // waiting for an AddResponse.
            notifT.sendrecv(new AddToContactList().setBuddyID(userid), typeof(AddResponse).FullName);
            notifT.sendrecv(new AddToAllowList().setBuddyID(userid), typeof(AddResponse).FullName);
            return this;
        }

        public override IMAgent acceptBuddy(string userid) { 
            notifT.sendrecv(new AddToAllowList().setBuddyID(userid), typeof(AddResponse).FullName);
            return this;
        }

        public override IMAgent removeBuddy(string userid) { 
            // Only the contact-list entry is removed on the server; the local buddy entry is
            // dropped after the response arrives.
            notifT.sendrecv(new RemoveFromContactList().setBuddyID(userid), typeof(RemoveResponse).FullName);
            m_buddyMap.Remove(userid);
            return this;
        }

        public override IMStatus getStatus() { 
            return m_status;
        }

        protected override void sendIMMsgs(string to, ArrayList list, int retryCount, int pauseTime) {
            QueueDispatcherThread sbT = getSwitchboard(to);
            // Sends in list order over one switchboard; three messages with a pause of 500 give
            // two sleeps, about 1000 ms in all.
            for(int i=0; i<list.Count; i++) {
                if(i != 0) { System.Threading.Thread.Sleep(pauseTime); }
                sendMessage(sbT, to, getMimeMessage((string)list[i]));
            }
        }

        private QueueDispatcherThread getSwitchboard(string to) {
            // Lower-casing lets mixed-case spellings of an id share one switchboard.
            to = to.ToLower();
            QueueDispatcherThread sbT = (QueueDispatcherThread)m_sbMap[to];
            if(sbT != null) { return sbT; }

            log().info("about to request sb connection");
            // No switchboard yet, so one is requested from the notification server, greeted with
            // the challenge it returned, and the buddy is called.
            SwitchBoardResponse sbr = (SwitchBoardResponse)notifT.sendrecv(new SwitchBoardRequest(), typeof(SwitchBoardResponse).FullName);
            SockAddress addr = new SockAddress(sbr.getSocketAddress());

            log().info("about to connect to sb: " + addr);
            sbT = new QueueDispatcherThread(to, this, 
                        new MSNConnection(this, false).setHost(addr.host).setPort(addr.port)).initialize();
            log().info("initalized sb: " + to + ", " + addr);
            sbT.sendrecv(new HelloSwitchboard().setUserID(m_userid).setChallenge(sbr.getChallenge()),
                                         typeof(HelloSwitchboardAcknowledge).FullName);
            log().info("sbhello sent: " + to + ", " + addr);
            sbT.sendrecv(new Call().setBuddyID(to), typeof(CallAnswered).FullName);
            log().info("sbcallconnected: " + to + ", " + addr);

            // Stored only after the call is answered, so a setup that throws leaves no map entry.
            m_sbMap[to] = sbT;

            return sbT;
        }

        private byte[] getMimeMessage(string msg) {
            // The body is two MIME header lines, a blank line, then the message bytes; the buffer
            // is released after its remaining bytes are taken.
            Buffer mime = Buffer.allocate();
            BufHelper.writeLine(mime, "MIME-Version: 1.0");
            BufHelper.writeLine(mime, "Content-Type: text/plain; charset=UTF-8");
            BufHelper.writeLine(mime, "");
            mime.put(Helper.getBytes(msg));
            byte[] ret = mime.flip().getRemaining();
            mime.done();
            return ret;
        }

        private void sendMessage(QueueDispatcherThread sbT, string to, byte[] message) {
            // Serialises sends across threads, so each message's log line, archive entry and PDU
            // go out together.
            lock(this) {
                string msg = Helper.toString(message);
                log().info(m_userid + ": " + to + ": " + msg);
                logMessage(m_userid, to, msg);
                sbT.sendPDU(new Message().setPayload(message));
            }
        }

        public void disconnected(string id) {
	        QueueDispatcherThread sb = (QueueDispatcherThread)m_sbMap[id];
	        if(sb != null) {
		        // The thread is removed before it is disposed, so a later send to this id opens a
		        // fresh switchboard.
		        m_sbMap.Remove(id);
		        sb.dispose();
	        }
        }

        public override IMAgent endChat(string buddyID) {
            disconnected(buddyID);
            return this;
        }

        public void shutdown(string reason) {
            try {
                // Logout errors are ignored so the callback still learns of the shutdown and its
                // reason.
                logout();
            } catch(Exception) {}
            getCallback().shutdownByServer(reason);
        }

        public void gotSwitchboardInvite(ChatInvite invite) {
	        // Lower-cased to match getSwitchboard's keys; the new switchboard is stored before the
	        // invitation is answered and replaces any entry for that buddy.
	        string inviter = invite.getFrom().ToLower();

	        SockAddress addr = new SockAddress(invite.getSocketAddress());
            QueueDispatcherThread sbT = new QueueDispatcherThread(inviter, this, 
                        new MSNConnection(this, false).setHost(addr.host).setPort(addr.port)).initialize();

	        m_sbMap[inviter] = sbT;
	        sbT.sendrecv(new AnswerRing().setUserID(m_userid).setChallenge(invite.getAuthToken()).setSessionID(invite.getSessionID()),
			                 typeof(AnswerRingAcknowledge).FullName);
        }
    }
}
