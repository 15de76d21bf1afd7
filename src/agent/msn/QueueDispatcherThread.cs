/*
 * Runs one background thread per connection that owns all reads and writes on it. Callers put PDUs
 * into sendQueue; the loop writes at most one per turn, reads one incoming PDU, and routes it
 * either to the agent and its callback as an event or into recvQueue, where sendrecv polls for its
 * reply. The required order is construct, initialize to connect and start the thread, then sendPDU
 * or sendrecv; startPeriodicPingMsgs switches on pings when no traffic is seen, and dispose closes
 * the connection, which ends the loop. The queues, rememberedException and suspendQueueDispatch
 * are shared between caller threads and the dispatcher thread.
 */
using System;
using System.Threading;
using dorsalin.util;
using dorsalin.proxy.msn;
using dorsalin.proxy.pdu.msnpdu;

namespace dorsalin.agent.msn
{
	/// <summary>
	/// Summary description for QueueDispatcherThread.
	/// </summary>
	public class QueueDispatcherThread : log.LogCapability, Runnable {
          /// <summary>
          /// Pings stay off until startPeriodicPingMsgs; once on, any write or read restarts the 40
          /// second idle count in m_nextPingTime.
          /// </summary>
          private bool m_pingEnabled = false;
          private DateTime m_nextPingTime = DateTime.Now;
          private int m_pingAfterSecs = 40 /*secs*/;

          /// <summary>
          /// Holds only the incoming PDUs that process does not turn into events, so sendrecv can
          /// find replies by type.
          /// </summary>
          private PDUQueue recvQueue = new PDUQueue(10, 25000);
          private PDUQueue sendQueue = new PDUQueue(100,0);
		private int recvPauseTime;
		private int sendPauseTime;
		private MSNConnection conn;
		private	string id;
		private MSNAgent agent;
		private IMException rememberedException;
          private Thread m_thread;
          /// <summary>
          /// While true the run loop neither writes, reads nor sleeps, which leaves flush as the
          /// only writer.
          /// </summary>
          private bool suspendQueueDispatch = false;
          private bool authState = false;

          public QueueDispatcherThread(string id, MSNAgent agent, MSNConnection conn) {
			this.id = id;
			this.recvPauseTime = 400;
			this.sendPauseTime = 100;
               this.conn = conn;
               this.agent = agent;
          }

          public QueueDispatcherThread initialize() {
			rememberedException = null;
			// Connects before the thread starts, so the first run turn does not find a closed
			// connection and stop.
			conn.connect();
			m_thread  = Helper.startThread(id, this);
               return this;
          }

          public QueueDispatcherThread setAuthState(bool authState) {
			conn.setAuthState(authState);
			return this; 
		}

          /// <summary>
          /// Drains the send queue on the calling thread, writing each PDU straight to the
          /// connection until deque returns null; the finally lets the loop resume even if a write
          /// throws.
          /// </summary>
          public QueueDispatcherThread flush() {
			suspendQueueDispatch = true;
			try {
				while (true) {
					PDU ret = sendQueue.deque();
					if (ret == null)
						break;

					conn.write(ret);
				}
			} finally {
				suspendQueueDispatch = false;
			}
			return this;
		}	

          public QueueDispatcherThread dispose() {
               conn.close();
               return this;
          }


          public PDU sendrecv(PDU pdu) {
               // With no expected type given, the reply is waited for as the same type as the
               // request.
               return sendrecv(pdu, 
                              new ExpectedTypePDUFilter(pdu.GetType().FullName));
          }

          public PDU sendrecv(PDU pdu, string expectedType) {
               return sendrecv(pdu, new ExpectedTypePDUFilter(expectedType));
          }

          public PDU sendrecv(PDU pdu, Type expectedType) {
               return sendrecv(pdu, new ExpectedTypePDUFilter(expectedType));
          }

          public PDU sendrecv(PDU pdu, Type[] expectedType) {
               return sendrecv(pdu, new ExpectedTypePDUFilter(expectedType));
          }

          public PDU sendrecv(PDU pdu, params string[] expectedType) {
               return sendrecv(pdu, new ExpectedTypePDUFilter(expectedType));
          }

          /// <summary>
          /// Queues the request and then polls the receive queue every recvPauseTime milliseconds
          /// for 500 rounds, so with 400 ms that is about 200 seconds before a Timeout is thrown.
          /// An error that ended the connection (a server error line, a failed read) is thrown at
          /// once.
          /// </summary>
          private PDU sendrecv(PDU pdu, ExpectedTypePDUFilter filter) {
			
			sendPDU(pdu);

               // An interrupted sleep leaves the loop early and still ends in a Timeout.
               for (int i = 0; i < 500 /*secs*/; i ++) {
					PDU resp = recvQueue.find(filter);
                    if (resp != null) 
						return resp;
                    if (rememberedException != null)
                         throw rememberedException;

                    try {
                         Thread.Sleep(recvPauseTime);
                    } catch (ThreadInterruptedException) {
                         break;
                    }
               }
               
               throw new IMException.Timeout(pdu.GetType().FullName,
                                             filter.getExpectedTypes());
          }

          public QueueDispatcherThread sendPDU(PDU pdu) {
               sendQueue.queue(pdu);
               return this;
          }

          public QueueDispatcherThread startPeriodicPingMsgs() {
               initNextPingTime();
               return this;
          }

          void initNextPingTime() {
               m_pingEnabled = true;
               m_nextPingTime = DateTime.Now;
          }

          bool isPingEnabled() {
               return m_pingEnabled;
          }

          bool isTimeToPing() {
               if (!isPingEnabled()) return false;
               TimeSpan diff = DateTime.Now.Subtract(m_nextPingTime);
               return (diff.TotalSeconds > m_pingAfterSecs); 
          }

          /// <summary>
          /// Each turn handles at most one send and one read and then waits sendPauseTime (100 ms),
          /// so a burst of queued PDUs goes out at most one per turn.
          /// </summary>
          public void run() { 
               try {
					while (true) { 
						// A closed connection ends the loop, and an IMException is kept in
						// rememberedException after closing the connection; sendrecv throws it to
						// the caller that waits for a reply.
						if (conn.isClosed()) break;					
						if (!suspendQueueDispatch) {
							PDU pdu = sendQueue.deque();
							if (pdu != null) {
								conn.write(pdu);
								if (isPingEnabled()) {
									initNextPingTime();
								}
							} else if (isTimeToPing()) {
								initNextPingTime();
								conn.write(new PING());
							}

							pdu = conn.read();
							if (pdu != null) {
								if (isPingEnabled()) {
									initNextPingTime();
								}
								process(pdu);
							}

							try {
								Thread.Sleep(sendPauseTime);
							} catch (ThreadInterruptedException) {
								break;
							}
						}
					}
				} catch (IMException ime) {
                    rememberedException = ime;
				    conn.close();
               }
          }

          void process(PDU obj) {
               // Dispatches on the PDU's type; each event branch returns, and whatever matches no
               // branch reaches the final line and goes into recvQueue.
               if (obj is InitialStatus) {
                    InitialStatus x = (InitialStatus) obj;
                    agent.buddyInfo(x.getBuddyID(), 
                                    x.getBuddyFriendlyName(), 
                                    MSNConstants.STATUS_MAP.getString(x.getStatus()));
                    return;
               } 
               
               // A four-argument list line whose first argument is not a number is reported as an
               // offline buddy with the URL-decoded friendly name; every other list line is
               // dropped without being queued.
               if (obj is BuddyList) { // list buddies online
                    MSNIMPDU msn = ((BuddyList)obj).impl;
                    if (msn.getArgCount() == 4) {
                         //LST 1 7 100 a@b.com C status message
                         int n = -1;
                         try {
                              n = Helper.toInt(msn.getArg(0));
                         } catch (Exception) {}
                         if (n == -1) {
                              agent.buddyInfo(msn.getArg(0), 
                                              Helper.urlParamDecode(msn.getArg(1)), 
                                              MSNConstants.STATUS_MAP.getString("FLN"));
                              return;
                         }
                    }
                    return;
               }
               
               if (obj is AddResponse) {
                    MSNIMPDU msn = ((AddResponse)obj).impl;
                    // A four-argument reply whose first argument is "RL" means another user added
                    // this one, so the callback gets argument 2; any other add reply goes into
                    // recvQueue for the sendrecv that sent the add.
                    if (msn.getArgCount() == 4) {
                         if (msn.getArg(0).Equals("RL")) {
				agent.getCallback().addedAsBuddy(msn.getArg(2));
                              return;                              
                         }
                    }
			
			recvQueue.queue(obj);
			return;
               }

               if (obj is OfflineStatus) {
                    OfflineStatus x = (OfflineStatus) obj;
                    // An offline notice carries no friendly name here, so the buddy ID is passed
                    // in its place.
                    agent.buddyInfo(x.getBuddyID(), 
                                    x.getBuddyID(), 
                                    (string) MSNConstants.STATUS_MAP.get("FLN"));
                    return;
               } 
               
               if (obj is StatusChange) {
                    StatusChange x = (StatusChange) obj;
                    agent.buddyInfo(x.getBuddyID(), 
                                    x.getBuddyFriendlyName(), 
                                    (string) MSNConstants.STATUS_MAP.get(x.getStatus()));
                    return;
               }

               if (obj is ChatInvite) {
                    agent.gotSwitchboardInvite((ChatInvite)obj);
                    return;
               } 
               
               // The answer goes into sendQueue instead of being written here, so it is sent on a
               // later turn of this same loop.
               if (obj is ServerChallenge) {
                    ServerChallenge x = (ServerChallenge) obj;
                    sendQueue.queue(new ServerChallengeResponse().setPayload(
                                         Helper.getBytes(Helper.toHex(
                                                              Helper.md5(
                                                                   x.getChallenge() + "CLIENT_PRODUCT_KEY")))));
                    return;
               } 
               
               if (obj is PeerLeftSwitchboard) {
                    agent.disconnected(id);
                    return;
               }

               if (obj is Disconnect) {
                    Disconnect x = (Disconnect) obj;
                    // A disconnect on the notification connection shuts the whole agent down; on
                    // any other connection only this session is reported as disconnected.
                    if (conn.notifConnection) {
                         agent.shutdown(x.getArgs());
                         return;
                    }

                    agent.disconnected(id);
                    return;
               }

               // Control PDUs from here to the next message check are consumed and dropped so they
               // never pile up in recvQueue.
               if (obj is ServerChallengeResponseAck) {
                    return;
               } 

               if (obj is BuddyNotification) {
                    return;
               }

               if (obj is InitialRoster) {
                    return;
               }

               if (obj is ServerNotification) {
                    return;
               }

               if (obj is ServerMsgToMobileDevice) {
                    return;
               }

               if (obj is ServerMessage) {
                    ServerMessage msg = (ServerMessage) obj;
                    string from = msg.getFrom();
                    // Messages whose sender equals this fixed name, ignoring case, are dropped
                    // before the payload is parsed.
                    if (from.ToLower().Equals("hotmail")) {
                         return;
                    }

                    MimeMsg payload = new MimeMsg(msg.getPayload());                
                    string type = payload.getHeader("Content-Type");
                    bool ignore = false;
                    // A missing Content-Type, or a control or invitation content type, is not
                    // delivered as a message.
                    if (type == null) {
                         ignore = true;
                    } else if (type.IndexOf("x-msmsgscontrol") >= 0) {
                         ignore = true;
                    } else if (type.IndexOf("x-msmsgsinvite") >= 0) {
                         ignore = true;
                    }

                    if (!ignore) {
                         string im = payload.getBody().Trim();
                         // A body that is empty after trimming is dropped, so only text with
                         // content reaches gotIM and the message log.
                         if (im.Length > 0) {
                              agent.getCallback().gotIM(from, type, im);
						agent.logMessage(from, agent.getUserID(), im);
                         }
                    }
                    return;
               }

			recvQueue.queue(obj);
		}
	}
}
