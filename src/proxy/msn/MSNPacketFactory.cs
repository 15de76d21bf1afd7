using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using dorsalin.framework;
using dorsalin.log;
using dorsalin.net;
using dorsalin.proxy.archive;
using dorsalin.proxy.core;
using dorsalin.proxy.pdu.msnpdu;
using dorsalin.proxy.security;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;
using Constants = dorsalin.proxy.core.Constants;

namespace dorsalin.proxy.msn
{
	public class MSNPacketFactory : BasePacketFactory
	{
		static byte[] INVITE_MSG = Helper.getBytes("INVITE MSNMSGR");
		static string TOMAP_VALUE = "";

		private const int INVITE_MSG_PREFIX_LEN = 48;

		//	pass the control object
		private ListenerController m_controller;

		private Crypto m_transformer;
		private MsgArchive m_archive;

		public MSNPacketFactory(ListenerController controller,Crypto transformer)
		{
			m_controller = controller;
			m_transformer = transformer;
			m_archive = m_transformer.getArchive();
		}

		private string m_userid = null;
		public override string getUserID()
		{
			return m_userid;
		}

		public override PDU createProtocolPacket(Buffer buf,bool client,Ref flowArg,BoolRef forwardPDU)
		{
			return createProtocolPacket(buf,client,flowArg,forwardPDU,false);
		}


		private bool m_processingDone = false;
		private bool m_authenticating = false;
		private bool m_announcedAcct = false;

		private Hashtable m_ftMap = new Hashtable();
	
		/// <summary>
		/// reads from buffer and decides value of forwardPDU
		/// </summary>
		/// <remarks>
		/// if the client wants to remove the pdu the pdu is a pdu that has
		/// set forwardPDU to false. if the client sends pdus that does not create
		/// a PDU then it has to return null and no PDU is created.
		///
		/// if the PDU was complete and it was to be sent to the client and we want to
		/// send it then we return null without change to forwardPDU.
		/// </remarks>
		/// <param name="buf"></param>
		/// <param name="client"></param>
		/// <param name="forwardPDU"></param>
		/// <returns></returns>
		private PDU createProtocolPacket(Buffer buf,bool client,Ref flowArg,BoolRef forwardPDU,bool debug)
		{
			if (debug)
			{
				//create a PDU like normal.
				PDU pdu = createProtocolPacket(buf,client,flowArg,forwardPDU);

				MSNIMPDU imPdu = null;

				//get IM from MSNIMPDU.
				if (pdu is ByteArrayPDU)
				{
					imPdu = new MSNIMPDU();
					byte[] val = ((ByteArrayPDU) pdu).getBytes();
					imPdu.read(Buffer.wrap(val));
				}
				else if (pdu is MSNIMPDU)
					imPdu = (MSNIMPDU) pdu;

				//print PDU to log.
				if (imPdu != null)
				{
					string cmd = imPdu.getCommand();
					bool is_ignored = false;
					is_ignored |= "PNG".Equals(cmd);
					is_ignored |= "NLN".Equals(cmd);
					is_ignored |= "QNG".Equals(cmd);
					is_ignored |= "CHL".Equals(cmd);
					is_ignored |= "QRY".Equals(cmd);

					if (!is_ignored)
						log().warn((client ? "C: " : "S: ") + 
							imPdu.getCommand() + " " + imPdu.getArgs());					
				}


				return pdu;
			}

			m_processingDone = false;

            //	sets mark to buffer position
			int mark = buf.position ();
			PDU rv = null;
			int x;
			
			//	read something that is terminated by LF
			//	keep it in buffer
			//	peek for LF that terminates 
			String line = BufHelper.readLineDelimLF(buf);
			bool isMessage = line.StartsWith ("MSG ");
			if (isMessage)
			{
				String[] part = Helper.split (line);
				if (client || ! part [1].ToLower ().Equals ("hotmail"))
				{
					//	MSNIMPDU
					MSNIMPDU pdu = new MSNIMPDU ().setPayloadEnabled (true);
					pdu.read (buf.position (mark));
                    
					MimeMsg msg = new MimeMsg (pdu.getPayload ());
					String type = msg.getHeader ("Content-Type");
					bool isNoInspect = type == null ||
						type.IndexOf ("x-msmsgscontrol") >= 0 || type.IndexOf ("x-clientcaps") >= 0;

					if (!isNoInspect)
					{
						bool isMSGSInvite = (type.IndexOf ("x-msmsgsinvite") >= 0) ;
						bool isMSGGrP2P = type.IndexOf ("x-msnmsgrp2p") >= 0;

						if (isMSGSInvite || isMSGGrP2P)
							//File Transfer is still ok for old Messenger and non-Messenger talking to us
						{
							String bannedFileEx = m_archive.getProperty ("bannedFileEx");
							bool ftAllowed = ftConfig ().isAllowed (Constants.PROTO_MSN,m_userid);

							//only check when allowed 
							//(i.e. do not notify if file is blocked anyway)
							try
							{
								bool ftFilter = ! ftAllowed || bannedFileEx != null && bannedFileEx.Length > 0;
								if (! ftFilter && ! cFTAuditConf ().isEnabled ())
									//No file type filter and no audit needed means direct connection
									return null;

								String[] pto = getTo(flowArg);
								if (pto.Length == 1 && cKDClientStore().isLocalAcct (Constants.PROTO_MSN,pto [0]))
									return null;//Do not filter local messages. Avoid false positives for testing
                                          

								if (isMSGSInvite)
									return sendOldStyleReject (ftFilter,msg, client, flowArg, forwardPDU, ftAllowed, bannedFileEx);
								else 
									return sendSIPStyleReject (ftFilter,pdu, msg, client, flowArg, forwardPDU, ftAllowed, bannedFileEx);

							}
							catch (Exception)
							{
							}
						}
						else
						{
							//	This is a normal MSG
							String content = msg.getBody ();
							if (client)
							{
								String[] to = getTo (flowArg);

								if (isMessageAllowed(cMSNAllowConf(),Constants.PROTO_MSN,m_userid, to))
								{
									if (isMessageBlockEnabled (Constants.PROTO_MSN) && m_archive.isMSNMessageBlocked (m_userid, content))
										content = blockedMsgContent ();

									else
									{
										String amcont = getContentPolicyChange (Constants.PROTO_MSN,m_userid, to,content);
										if (amcont != null)
											content = amcont;
										else
											content = LookupCapability.cArchive().replace (content);

										TransformResult tr = m_transformer.encryptMsg (Constants.PROTO_MSN,m_userid,to,content);
										if (tr.isSecured ())
											content = tr.getMsg ();
										else if (amcont == null && isSendSecureIMLink (Constants.PROTO_MSN,m_userid,to))
											content = secureIMLink (Constants.PROTO_MSN,m_userid,to[0]);
										else if (isNotifExternalOnStateChange (Constants.PROTO_MSN,m_userid, to, tr))
											content = externalNotifMsg(tr.isArchived()) + "  \r\n\r\n" + tr.getMsg ();
										else
											content = tr.getMsg ();
									}
								}
								else
									content = notAllowedIMMsg ();
							}
							else
							{
								String from = part [1].Trim ().ToLower ();

								if (isMessageAllowed(cMSNAllowConf(),Constants.PROTO_MSN,from, m_userid))
								{
									TransformResult tr = m_transformer.decryptMsg (Constants.PROTO_MSN,from, m_userid, getAdditionalTo(flowArg,from), content);
									if (isMessageBlockEnabled (Constants.PROTO_MSN) && m_archive.isMSNMessageBlocked (m_userid, tr.getMsg ()))
										content = blockedMsgContent ();
									else if (isNotifInternalOnStateChange (Constants.PROTO_MSN,from, m_userid, tr))
										content = "  " + internalNotifMsg (tr) + "\r\n\r\n" + tr.getMsg ();
									else
										content = tr.getMsg ();
								}
								else
									content = notAllowedIMMsg ();
							}

							msg.setBody (content);
							pdu.setPayload (msg.getData ());
						}
					}

					rv = pdu;
				}
			}

			// these commands are only valid for client side
			if (!isMessage)
			{
				if (client)
					isMessage = line.StartsWith ("QRY ");

					//	these commands are only valid for server side
				else isMessage = line.StartsWith ("NOT ") || line.StartsWith ("PAG ");
			}

			if (line.StartsWith ("USR "))
			{
				String[] part = Helper.split (line);
				if (part.Length == 5 && part [2].Equals ("TWN") && part [3].Equals ("I"))
					m_authenticating = true;

				if (m_authenticating && part.Length > 4 && part [2].Equals ("OK"))
				{
					m_userid = part [3].ToLower ();
					LookupCapability.cArchive().setRemoteAddr (Constants.PROTO_MSN,m_userid,m_remoteAddr);
					m_transformer.announceAccountHandler (Constants.PROTO_MSN,m_userid,m_uniqueID);
					m_announcedAcct = true;
					m_transformer.getArchive().status (Constants.PROTO_MSN,m_userid,m_userid,MSNConstants.STATUS_MAP.getString ("NLN"));
				}
			}

			// Only show XFR when bound to notification server progress
			// Don't cut off message exchange server connections
			if (line.StartsWith ("XFR "))
			{
				String[] part = Helper.split (line);
				if (part.Length > 3)
				{
					bool ns = part [2].Equals ("NS");

					MSNIMPDU pdu = changeServer (ns,part,3);

					if (ns)
						m_processingDone = true;

					if (pdu == null)
						return null;

					//Give IP that external clients can connect to
					//We are the NS relay
					//Do not mix relay and connection to destination NS
					if (ns)
					{
						x = pdu.getArgCount ();
						pdu.setArgAt (x - 1,ComponentRegistry.getProxyIPAddress () + ":" + ((Listener) ComponentRegistry.get ("proxy-msn")).getLocalPort ());
					}

					rv = pdu;
				}
			}

			if (line.StartsWith ("RNG "))
				rv = changeServer (false,line,2);

			//ANS is the last one sent during challenge-response exchange.
			if (m_userid == null && line.StartsWith ("ANS "))
			{
				String[] part = Helper.split (line);
				if (part.Length > 2)
				{
					m_userid = part [2];
					LookupCapability.cArchive().setRemoteAddr (Constants.PROTO_MSN,m_userid,m_remoteAddr);
				}
			}

			//	this user id is set
			if (m_userid == null && line.StartsWith ("USR "))
			{
				String[] part = Helper.split (line);
				if (part.Length > 2)
				{
					m_userid = part [2];
					LookupCapability.cArchive().setRemoteAddr (Constants.PROTO_MSN,m_userid,m_remoteAddr);
				}
			}

			if (!client && line.StartsWith ("BYE "))
			{
				String[] part = Helper.split (line);
				bool removeResult = removeTo (flowArg, part [1]);
				if (!removeResult)
				{
					 	m_processingDone = true;
				}
					 
			}

			if (!client && line.StartsWith ("JOI "))
			{
				String[] part = Helper.split (line);
				addTo (flowArg, part [1]);
			}
		

			if (!client && line.StartsWith ("ILN "))
			{
				InitialStatus istatus = new InitialStatus ();
				istatus.read(buf.position (mark));
				
				m_archive.status (Constants.PROTO_MSN,m_userid, 
					istatus.getBuddyID (), MSNConstants.STATUS_MAP.getString (istatus.getStatus ()));
				m_archive.setCandidateFriendlyName (Constants.PROTO_MSN,istatus.getBuddyID (),
					Helper.urlParamDecode(istatus.getBuddyFriendlyName ()));
			}		

			if (!client && line.StartsWith ("FLN "))
			{
				OfflineStatus fln = new OfflineStatus ();
				fln.read(buf.position (mark));
				
				m_archive.status (Constants.PROTO_MSN,m_userid,
					fln.getBuddyID (), MSNConstants.STATUS_MAP.getString ("FLN"));
			}			

			if (!client && line.StartsWith ("NLN "))
			{
				StatusChange stat = new StatusChange ();
				stat.read(buf.position (mark));
				
				m_archive.status (Constants.PROTO_MSN,m_userid,
					stat.getBuddyID (),MSNConstants.STATUS_MAP.getString (stat.getStatus ()));
				m_archive.setCandidateFriendlyName	(Constants.PROTO_MSN,stat.getBuddyID (),
					Helper.urlParamDecode(stat.getBuddyFriendlyName ()));
			}	

			if (!client && line.StartsWith ("IRO "))
			{
				String[] part = Helper.split (line);
				addTo (flowArg, part [4]);
			}	

			if (rv == null)
			{
				if (isMessage)
				{
					String[] part = Helper.split(line);
					int payLoadLen = Helper.toInt(part[part.Length - 1]);
					buf.skip(payLoadLen);
				}
			
				int length = buf.position () - mark;
				byte[] cvt = buf.getBytes (mark,length);
				
				rv = new ByteArrayPDU().setBytes (cvt);
			}

			if (line.StartsWith ("OUT"))
				m_processingDone = true;

			return rv;			
		}

		private PDU changeServer (bool ns,String line,int idx)
		{
			return changeServer (ns, Helper.split (line), idx);
		}

		private MSNIMPDU changeServer (bool ns, String[] part, int idx)
		{
			if (!cProxyConf().isEnabled())
				return null;

			MSNPacketFactory pc = new MSNPacketFactory (m_controller,m_transformer);
			pc.m_userid = m_userid;
			pc.m_uniqueID = m_uniqueID;

			SockAddress otherTarget = new SockAddress (part [idx]);	

			String proxiedIP = getProxydClientIP();
			if (proxiedIP != null)
			{
				try 
				{
					Socket osock = cSocks4Listener().isPortAllowed (otherTarget.port) ?
						Helper.newSocket (otherTarget.host,otherTarget.port,this,true) : null;
					if (osock != null)
					{
						Connection conn = new Connection(osock,"outgoing",false);
						cSocks4Listener().addConnection (proxiedIP,otherTarget.host, otherTarget.port,conn,pc);
					}
				}
				catch (Exception e)
				{
					log().error ("outgoing connection failed: " + e.Message);
					m_processingDone = true;
				}

				return null;
			}
			else
			{
				SelfPacketFactory se = new SelfPacketFactory (pc);

				ListenerImpl bind = new ListenerImpl (0,otherTarget.host,
					otherTarget.port, se);

				bind.closeTimeMSec = 900 * 1000;
				bind.startForOneConnection ();

				otherTarget.host = ComponentRegistry.getProxyIPAddress ();
				otherTarget.port = bind.getLocalPort ();

				part[idx] = otherTarget.ToString ();

				String line1 = Helper.join (part);
				Buffer buffer = Buffer.allocate (line1.Length + 2);
				writeLine (buffer,line1);

				MSNIMPDU p = new MSNIMPDU();
				p.read (buffer.rewind());


				if (isInfoEnabled()) log().info ("ChangeServer: [" + line1 + "] " + p.ToString ());
				return p;
			}

		}

		public override bool isProcessingDone()
		{
			return m_processingDone;
		}

		public override void dispose()
		{
			try
			{
				if (m_announcedAcct && m_userid != null)
					m_transformer.endAccountHandler (Constants.PROTO_MSN,m_userid,m_uniqueID);
			}
			catch (Exception)
			{
			}
		}

		public override bool isAutoIncrReadBuffer()
		{
			return false;
		}

		public PDU sendSIPStyleReject (
			bool ftFilter,MSNIMPDU msgPDU,MimeMsg msg, bool client, Ref flowArg, BoolRef forwardPDU, bool allowed, String bannedFileEx)
		{
			String p2pDest = msg.getHeader ("P2P-Dest");

			if (p2pDest == null)
				return null;

			Buffer body = Buffer.wrap (msg.getBodyBytes ());
			if (body.remaining () <= INVITE_MSG_PREFIX_LEN)
				return null;

			//	long reading
			P2PHeader p2pHdr = new P2PHeader();
			p2pHdr.read(body.littleEndian ());
			//	long reading
			String methodLine = BufHelper.readLine (body);

			bool isInviteResponse = methodLine.StartsWith ("MSNSLP/1.0 200 OK");
			if (! client && isInviteResponse)
			{
				msg = new MimeMsg (body,false);
				String contLen = msg.getHeader ("Content-Length");
				if (contLen == null)
					return null;

				MimeMsg mb = new MimeMsg (msg.getBodyBytes (),false);
				String listening = mb.getHeader ("Listening");
				if (! "true".Equals (listening))
					return null;

				byte[] bodymsg = disableDirectConnect (msg);
				byte[] hdr = convertHeader_MSNSLP_OK (msg,bodymsg.Length + 1);//Content length one too long?
				byte[] raw = createPayload_MSNMSGGRP2P (p2pDest,p2pHdr,false,hdr,bodymsg);

				msgPDU.setPayload (raw);
				return msgPDU;
			}

			if (ftFilter)
				if (client && isInviteResponse)
				{
					msg = new MimeMsg (body,false);
					String okCallID = msg.getHeader ("Call-ID");
					String ftSessionID = (String) m_ftMap [okCallID];

					if (ftSessionID == null)
						return null;

					m_ftMap.Remove (okCallID);

					byte[] bodymsg = Helper.getBytes ("SessionID: " + ftSessionID + "\r\n\r\n");
					byte[] hdr = convertHeader_MSNSLP_OK (msg,bodymsg.Length + 1);
					byte[] raw = createPayload_MSNMSGGRP2P (p2pDest,p2pHdr,false,hdr,bodymsg);

					msgPDU.setPayload (raw);

					//Send a notification message to the local user as well.
					PDU p = blockFileTransferMsg (p2pDest);
					p.setContext (new BoolRef (false));
					addToPendingPackets (p);
					m_processingDone = true;//No longer interested in connection
					if (client)
						addToPendingPackets (new LinePDU().setLine ("OUT").setContext (new BoolRef (true)));
					return msgPDU;
				}

			bool isInvite = methodLine.StartsWith ("INVITE MSNMSGR");
			if (! isInvite)
				return null;

			msg = new MimeMsg (body,false);
			String contentType = msg.getHeader ("Content-Type");
			String callID = msg.getHeader ("Call-ID");
			String via = msg.getHeader ("Via");

			//we want to change the client --> accept target
			//we want to change the client <-- accept invite

			//We will modify the accept msg so p2p will forward to proxy instead of other client
			if (contentType.Equals ("application/x-msnmsgr-transrespbody"))
			{
				msg = new MimeMsg (msg.getBodyBytes (),false);
				String listening = msg.getHeader ("Listening");

				if ("true".Equals (listening) && !client)
				{	
					//drop the message.
					return new NoopPDU();	
				}
				return null;
			}

			if (!contentType.Equals ("application/x-msnmsgr-sessionreqbody"))
				return null;

			msg = new MimeMsg (msg.getBodyBytes (),false);
			String appID = msg.getHeader ("AppID");
			String context = msg.getHeader ("Context");
			String sessionID = msg.getHeader ("SessionID");
			if (context == null || sessionID == null || !"2".Equals (appID))
				return null;

			int pos = context.LastIndexOf ('A');
			context = context.Substring (0,pos + 1);
			byte[] cont = Helper.fromBase64 (context);
			if (cont == null || cont.Length < 20)
				return null;
			int size = (cont [0] & 0xff) + ((cont [1] & 0xff) << 8) + ((cont [2] & 0xff) << 16) + ((cont [3] & 0xff) << 24);
			if (size > cont.Length)
				size = cont.Length;
			if (size < 20)
				return null;
			bool cntOk = true;
			for (pos = size;pos >= 20;pos -= 2)
			{
				byte c1 = cont [pos - 1];
				byte c2 = cont [pos - 2];
				if (c1 == 0 && c2 == 0 && cntOk != false)
					size -= 2;
				else
				{
					cntOk = false;
					break;
				}
			}

			String filename = Helper.toUTF16String (cont,20,size - 20);
			String to = getTo (flowArg)[0];

			if (allowed)
			{
				if (ftFilter)
				{
					String ext = Helper.getFileExtension (filename).ToLower ();
					allowed = ext.Length == 0 || bannedFileEx.IndexOf (ext) < 0;
				}
			}            

			if (cFTAuditConf ().isEnabled ())
				LookupCapability.cArchive().imFileTransfer (Constants.PROTO_MSN,client, m_userid, to, filename, allowed);

			if (allowed)
				//May even be able to close the connection on p2p protocols if the other client
				//is trying to do a direct connection
				return null;

			//	File transfer not allowed for this client

			if (client)
			{
				forwardPDU.set(false);//Drop message request
				m_processingDone = true;
				addToPendingPackets (new LinePDU().setLine ("OUT").setContext (new BoolRef (true)));
				return blockFileTransferMsg (p2pDest);
			}

			//save for later when we get the reply from other side
			m_ftMap [callID] = sessionID;

			return null;
		}

		public PDU sendOldStyleReject (
			bool ftFilter,MimeMsg msg, bool client, Ref flowArg, BoolRef forwardPDU, bool allowed, String bannedFileEx)

		{
			if (! ftFilter)
				return null;

			MimeMsg mm = new MimeMsg (msg.getBodyBytes ());
			String appName = mm.getHeader ("Application-Name");
			String app = mm.getHeader ("Invitation-Command");
			String appFile = mm.getHeader ("Application-File");

			String to = getTo (flowArg)[0];

			if (allowed)
			{
				if (ftFilter)
				{
					String ext = Helper.getFileExtension (appFile).ToLower ();
					allowed = ext.Length == 0 || bannedFileEx.IndexOf (ext) < 0;
				}
			}

			if (appName != null && app != null && app.IndexOf ("invite") >= 0 && appName.IndexOf ("file") >= 0 && appName.IndexOf ("transfer") >= 0)
			{
				if (cFTAuditConf().isEnabled())
					LookupCapability.cArchive().imFileTransfer (Constants.PROTO_MSN,client ,m_userid, to, appFile, allowed);

				if (allowed)
					return null;

				if (client)
					forwardPDU.set(false);

				//	Do not show file transfer invitation 
				return blockFileTransferMsg (to);
			}            

			return null;
		}

		private PDU blockFileTransferMsg (String id)
		{
			StringBuilder buf = new StringBuilder();
			buf.Append ("MIME-Version: 1.0\r\n"
				+ "Content-Type: text/plain; charset=UTF-8\r\n"
				+ "\r\n"
				+ m_archive.getProperty (Constants.FILE_TRANSFER_BLOCKED_NAME));

			byte[] bodyLine = Helper.getBytes (buf.ToString ());

			MSNIMPDU p = new MSNIMPDU();
			
			return p.setCommand ("MSG")
					.setTransactionIDEnabled(false)
					.setArgs (id + " " + id)
					.setPayloadEnabled (true)
					.setPayload (bodyLine);
		}

		private bool removeTo (Ref flowArg, String to)
		{
			Hashtable map = (Hashtable) flowArg.get ();
			if (map == null)
				return false;

			to = to.Trim ().ToLower ();
			map.Remove (to);
			return map.Count > 0;
		}

		private void addTo (Ref flowArg, String to)
		{
			Hashtable map = (Hashtable) flowArg.get ();
			if (map == null)
			{
				map = new Hashtable ();
				flowArg.set (map);
			}

			to = to.Trim ().ToLower ();
			map [to] = TOMAP_VALUE;
		}

		private String[] getAdditionalTo (Ref flowArg,String to)
		{
			Hashtable map = (Hashtable) flowArg.get ();

			if (map == null)
				return null;

			int len = map.Count;
			if (len ==1)
				return null;//means we are the only one

			if (map [to] == null)
				//Incase we are not in the mapping, no need to exclute. Maybe we missed prior login msg
				return getTo (flowArg);

			String[] tos = new String [len - 1];
			int cur = 0;

			foreach (String cto in map.Keys)
				if (! cto.Equals (to))
					tos [cur++] = cto;

			return tos;
		}

		private String[] getTo (Ref flowArg)
		{
			Hashtable map = (Hashtable) flowArg.get ();

			if (map == null)
				return new String [0];

			String[] strs = new String [map.Count];
			map.Keys.CopyTo (strs,0);
			return strs;
		}

		private byte[] disableDirectConnect (MimeMsg msgbody)
		{
			int len = msgbody.getHeaderCount ();
			StringBuilder buf = new StringBuilder ();

			for (int i = 0;i < len;i++)
			{
				String name = msgbody.getHeaderAt (i);
				String val = msgbody.getHeader (name);

				if (name.IndexOf ("Addrs") < 0 && name.IndexOf ("Port") < 0)
				{
					if (name.Equals ("Listening"))
						val = "false";

					if (name.Equals ("Nonce"))
						val = "{00000000-0000-0000-0000-000000000000}";//Zero Nonce

					buf.Append (name + ": " + val + "\r\n");
				}
			}

			buf.Append ("\r\n");

			byte[] msgbytes = Helper.getBytes (buf.ToString ());

			return msgbytes;
		}

		private byte[] convertHeader_MSNSLP_OK (MimeMsg msg,int contentLen)
		{
			int len = msg.getHeaderCount ();
			StringBuilder buf = new StringBuilder();
			for (int i = 0;i < len;i++)
			{
				String name = msg.getHeaderAt (i);
				String val = msg.getHeader (name);

				if (name.Equals ("Content-Length"))
					val = "" + contentLen;
				else if (name.Equals ("CSeq"))
					val += " ";

				buf.Append (name + ": " + val + "\r\n");
			}

			buf.Append ("\r\n");

			byte[] msgbytes = Helper.getBytes (buf.ToString ());

			return msgbytes;
		}

		/// <summary>
		/// write a msn message using the network line format
		/// </summary>
		/// <remarks>
		/// 	The format for writing a line to the network:
		///		<line>\r\n
		/// </remarks>
		/// <param name="buf"></param>
		/// <param name="s"></param>
		private void writeLine(Buffer buf,String s)	
		{
			BufHelper.writeLine(buf,s);
		}

		/// <summary>
		/// builds an x-msnmsgrp2p payload carrying an MSNSLP reply
		/// </summary>
		/// <param name="p2pDest"></param>
		/// <param name="p2pHdr"></param>
		/// <param name="ok"></param>
		/// <param name="hdr"></param>
		/// <param name="body"></param>
		/// <returns></returns>
		private byte[] createPayload_MSNMSGGRP2P (String p2pDest,P2PHeader p2pHdr,bool ok,byte[] hdr,byte[] body)
		{
			// p2pHeader is 48 bytes in size
			Buffer buf = Buffer.allocate ().setAutoIncrEnabled (true).littleEndian ();

			writeLine (buf,"MIME-Version: 1.0" );
			writeLine (buf,"Content-Type: application/x-msnmsgrp2p" );
			writeLine (buf, "P2P-Dest: " + p2pDest);
			writeLine (buf,"");

			int sizepos = buf.position ();
			buf.put (new byte [48]);//Space for the p2p header later on.
			
			writeLine (buf, ok ? "MSNSLP/1.0 200 OK" : "MSNSLP/1.0 603 Decline");

			buf.put (hdr);
			buf.put (body);
			buf.put (new byte [4 + 1]);//Footer plus one in case C-L is one too long

			int endpos = buf.position ();

			buf.position (sizepos);
			p2pHdr.packetSize = endpos - sizepos - 48 - 4;//Headers and footer are not counted
			p2pHdr.totalSize = p2pHdr.packetSize;
			p2pHdr.write (buf);
			buf.position (endpos);

			byte[] rv = buf.flip ().getRemaining ();
			buf.done ();

			return rv;

		}

	}
}
