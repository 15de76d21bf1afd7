using System;
using System.Net.Sockets;
using dorsalin.framework;
using dorsalin.log;
using dorsalin.net;
using dorsalin.proxy.archive;
using dorsalin.proxy.core;
using dorsalin.proxy.pdu.aimpdu;
using dorsalin.proxy.security;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;


namespace dorsalin.proxy.aim {
/// <summary>AOL Instant Messenger PacketFactory impl</summary>
public class AIMPacketFactory : BasePacketFactory {


    /// <summary>
    /// Null until a screen-name TLV has been seen on this connection; the archive status and
    /// transform calls below are skipped while it is null.
    /// </summary>
    public override string getUserID() {
        return m_userid;
    }

    public void setUserID(string userid) {
        m_userid = userid;
    }

	/// <summary>
    /// protocol packet creator impl
	/// </summary>
	/// <param name="buf">Buffer</param>
	/// <param name="client">true if proxy is client side; false if proxy is server side</param>
	/// <param name="flowArg">flow control argument</param>
	/// <param name="forwardPDU">specifies whether to send the PDU</param>
	/// <returns>PDU created; null if could not decode further</returns>
    public override PDU createProtocolPacket(Buffer buf, bool client, Ref flowArg, BoolRef forwardPDU) {
        // Reset per packet so that only the packet carrying a BOS redirect reports processing as
        // done.
        m_processingDone = false;
        int pos = buf.position();
        // The FLAP header is read big-endian, with the payload length at offset 4 of the frame.
        // affirmRemaining then checks that the whole length is buffered before decoding.
        int len = buf.bigEndian().position(pos + 4).getUShort();
        buf.affirmRemaining(len);

        // The channel byte sits at offset 1 of the frame. Only server channel 4 and channel 2 in
        // either direction are decoded; every other frame is skipped whole.
        int chan = buf.getUByte(pos + 1);
        if (chan == 4 && !client) {
            return handleServerCloseConnChannel(buf, pos);
        } else if (chan == 2) {
            return handleSnacChannel(buf, pos, client);
        }

        // Returning null after skipping leaves the bytes unchanged, so the caller forwards the
        // frame as is.
        buf.skip(len);
        return null;
    }

    /// <summary>
    /// Handle SNAC channel
    /// </summary>
    /// <param name="buf"></param>
    /// <param name="p"></param>
    /// <param name="client"></param>
    /// <returns></returns>
    private PDU handleSnacChannel(Buffer buf, int p, bool client) {
        SNACChannel pdu = new SNACChannel();
        pdu.read(buf.position(p));
        // From here buf is the SNAC payload only, so the positions below are relative to the
        // family field.
        buf = Buffer.wrap(pdu.getData());

        Buffer newdata = null;

        buf.position(0).bigEndian();
        int family = buf.getUShort();
        int subType = buf.getUShort();

        // At most one handler replaces the data. Each check requires newdata to still be null, so
        // once a branch produces data the later branches are skipped.
        if (newdata == null && !client && 0x17 == family && 0x03 == subType) {
            newdata = handleLoginReply(buf);
        }

        if (newdata == null && !client && 0x01 == family && 0x05 == subType) {
            newdata = handleRedirect(buf);
        }

        if (newdata == null && !client && 0x04 == family && 0x07 == subType) {
            newdata = handleICBM(buf, false);
        }

        if (newdata == null && client && 0x04 == family && 0x06 == subType) {
            newdata = handleICBM(buf, true);
        }

        // Buddy notifications are only observed and never rewritten, so newdata stays null and the
        // original frame goes out unchanged.
        if (newdata == null && !client && 0x03 == family) {
            handleBuddyStatusNotification(subType, buf);
        }

        if (newdata != null) {
            int n = newdata.position();
            log().debug("origdata size=" + pdu.getData().Length);
            // Only the bytes written so far (up to the position) become the new payload, not the
            // whole allocated buffer.
            pdu.setData(newdata.getBytes(0, n));
            log().debug("newdata size=" + pdu.getData().Length);
            return pdu;
        }

        return null;
    }

    /// <summary>
    /// Handle SNAC/Server-closed channel
    /// </summary>
    /// <param name="buf"></param>
    /// <param name="p"></param>
    /// <returns></returns>
    private PDU handleServerCloseConnChannel(Buffer buf, int p) {
        CloseConnChannel pdu = new CloseConnChannel();
        pdu.read(buf.position(p));
        buf = Buffer.wrap(pdu.getData());
        Buffer newbuf = Buffer.allocate().setAutoIncrEnabled(true);
        TLV tlv;
        while(buf.hasRemaining()) {
            // Every TLV is written back to newbuf, including ones changed in place by
            // handleBOSServerTLV, so the server-close frame keeps all its fields.
            tlv = (TLV)(new TLV().read(buf));
            if (tlv.getType() == 0x0001) {
                m_icq = true;
                handleScreenNameTLV(tlv);
            }
            if (tlv.getType() == 0x0005) {
                m_icq = true;
                handleBOSServerTLV(tlv);
            }
            tlv.write(newbuf);
        }
        // The rebuilt length comes from the write position, so a BOS address that grew or shrank
        // changes the frame length.
        int n = newbuf.position();
        pdu.setData(newbuf.getBytes(0, n));
        newbuf.done();

        return pdu;
    }

	/// <summary>
	/// Handle buddy status notifications
	/// </summary>
	/// <param name="subType">one of 0x0B or 0x0C; others are undocumented</param>
	/// <param name="buf">Buffer</param>
	private void handleBuddyStatusNotification(int subType, Buffer buf) {
        bool onlineNotif = (subType == 0x0B);
        bool offlineNotif = (subType == 0x0C);

        if (onlineNotif) {
            // Skips the fixed 6-byte prefix before the one-byte-length screen name.
            buf.skip(6);
            string userid = Helper.toString(buf.getByteArray(1));
            if (userid.Length > 0) {
                buf.skip(2);
                int nrecs = buf.getUShort();
                for (int i = 0; i < nrecs; i++) {
                    TLV tlv = (TLV)(new TLV().read(buf));
                    if (tlv.getType() == 0x0001) {
                        byte[] vals = tlv.getValue();
                        if (vals.Length == 2) {
                            int val = Buffer.wrap(tlv.getValue()).bigEndian().getUShort();
                            // A status TLV value of 0x31 reports the buddy as away and returns
                            // early, so the online status and the friendly-name candidate are not
                            // recorded.
                            if (val == 0x31) {
                                if (m_userid != null) {
                                    m_archive.status(protocol(), m_userid, userid, AIMConstants.STATUS_AWAY, "", true);
                                }
                                return;
                            }
                        }
                    }
                }
                if (m_userid != null) {
                    m_archive.status(protocol(), m_userid, userid, AIMConstants.STATUS_ONLINE, "", true);
                }
                // Recorded even when our own userid is still unknown; only the status call needs
                // m_userid.
                m_archive.setCandidateFriendlyName(protocol(), userid, userid);
            }
        } else if (offlineNotif) {
            buf.skip(6);
            string userid = Helper.toString(buf.getByteArray(1));
            if (userid.Length > 0) {
                if (m_userid != null) {
                    m_archive.status(protocol(), m_userid, userid, AIMConstants.STATUS_OFFLINE, "", true);
                }
            }
        }
    }

    /// <summary>
    /// Handle authorization request
    /// </summary>
    /// <param name="buf">request buffer</param>
    /// <returns></returns>
    private Buffer handleAuthRequest(Buffer buf) {
        // The || short-circuits, so the second getUShort is read only when the family matches.
        if (buf.getUShort() != 0x17 || buf.getUShort() != 0x06) {
            return null;
        }

        // Skips the 2-byte flags and the 4-byte request id to reach the TLVs.
        buf.getBytes(2);
        buf.getInt();

        while(buf.hasRemaining()) {
            TLV tlv = (TLV)new TLV().read(buf);
            if (tlv.getType() == 0x0001) {
                handleScreenNameTLV(tlv);
                return null;
            }
        }

        return null;
    }

    /// <summary>TLV type 0x1 refers to userid; extract userid out</summary>
    /// <param name="tlv">a TLV of type 0x01 which provides the userid info</param>
    private void handleScreenNameTLV(TLV tlv) {
        // Overwrites any earlier userid; a later screen-name TLV moves the session to that
        // account.
        m_userid = Helper.toString(tlv.getValue());

        // set global ip address lookup service for client
        LookupCapability.cArchive().setRemoteAddr(Constants.PROTO_AIM, m_userid, m_remoteAddr);

        m_transformer.announceAccountHandler(protocol(), m_userid, m_uniqueID);
        // Marks that dispose must call endAccountHandler for this account.
        m_announcedAcct = true;

        m_archive.status(protocol(), m_userid, m_userid, AIMConstants.STATUS_ONLINE, "", true);
        m_archive.setCandidateFriendlyName(protocol(), m_userid, m_userid);

        log().debug("userid=" + m_userid);
    }


    /// <summary>TLV type 0x5 refers to BOS server info; extract BOS info out</summary>
    /// <param name="tlv">a TLV of type 0x05</param>
    private void handleBOSServerTLV(TLV tlv) {
        string contents = Helper.toString(tlv.getValue());

        int p = contents.IndexOf(':');
        SockAddress newaddr = null;
        // An address without a port defaults to 5190.
        if (p == -1) {
            newaddr = new SockAddress(contents, 5190);
        } else {
            newaddr = new SockAddress(contents);
        }

        dorsalin.db.DBFeatureConfig pconf = cProxyConf();
        // When the proxy is disabled, the session is only tagged for the sniffer and the TLV is
        // left as is.
        if (!pconf.isEnabled()) {
            if (m_userid != null) {
                cSniffFactory().setAIMSessionID(newaddr, m_userid);
            }
            return;
        }

        // The follow-up connection gets its own factory that inherits the identity. It is marked
        // as announced, so it ends the account handler itself.
        AIMPacketFactory newFactory = new AIMPacketFactory(m_controller, m_transformer);
        newFactory.m_userid = m_userid;
        newFactory.m_uniqueID = m_uniqueID;
        newFactory.m_announcedAcct = true;

        string proxydClientID = getProxydClientIP();
        if (proxydClientID != null) {
            try {
                Socket outsock = cSocks4Listener().isPortAllowed(newaddr.port) ? Helper.newSocket(newaddr.host, newaddr.port, this, true) : null;
                if (outsock != null) {
                    Connection outconn = new Connection(outsock, "outgoing", false);
                    cSocks4Listener().addConnection(proxydClientID, newaddr.host, newaddr.port, outconn, newFactory);
                    // Ownership of the account announcement passes to newFactory, so this
                    // connection's dispose must not end it.
                    m_announcedAcct = false;
                    m_processingDone = true;
                    return;
                } else {
                    // The port is not allowed, so no outgoing socket is made. The connection is
                    // still marked done and the TLV is not rewritten.
                    m_processingDone = true;
                }
            } catch(Exception e) {
                log().error("outgoing connection failed: " + e.Message);
                m_processingDone = true;
                return;
            }
            return;
        }

        m_announcedAcct = false;

        // This path has no SOCKS client, so the proxy listens on an ephemeral local port and
        // relays the single follow-up connection to the real BOS address.
        ListenerImpl li = new ListenerImpl(0, newaddr.host, newaddr.port,  new SelfPacketFactory(newFactory));
        // The listener stays open for 900000 ms (15 minutes) waiting for the client to connect.
        li.closeTimeMSec = 900000; // specify listen time
        li.startForOneConnection();

        newaddr.host = ComponentRegistry.getProxyIPAddress();
        newaddr.port = li.getLocalPort();
        log().debug("newconnection=" + newaddr.port + "->" + contents);

        // The client is told to connect to the proxy address instead. The caller writes this
        // changed TLV into the rebuilt payload.
        tlv.setValue(Helper.getBytes(newaddr.ToString()));

        m_processingDone = true;
    }

    /// <summary>
    /// Handle redirect PDU from server
    /// </summary>
    /// <param name="buf">Buffer</param>
    /// <returns>new Buffer</returns>
    private Buffer handleRedirect(Buffer buf) {
        // With the proxy enabled, redirects are left untouched; they are only rewritten when the
        // proxy is disabled.
        if (cProxyConf().isEnabled()) {
            return null;
        }

        Buffer newdata = Buffer.allocate();

        byte[] foodgroup = buf.getBytes(2);
        int req_id = buf.getInt();

        // Rebuilds the SNAC header as family 0x01 and subtype 0x05, using the original flags and
        // request id.
        newdata.putShort(0x01).putShort(0x05).put(foodgroup).putInt(req_id);

        // The 2-byte field is copied only when at least 2 bytes remain, so short payloads still
        // parse.
        if (buf.remaining() >= 2) {
            byte[] buddyrights = buf.getBytes(2);
            newdata.put(buddyrights);
        }

        while(buf.hasRemaining()) {
            TLV tlv = (TLV)new TLV().read(buf);
            if (tlv.getType() == 0x0005) {
                handleBOSServerTLV(tlv);
            }
            tlv.write(newdata);
        }

        return newdata;
    }

    /// <summary>
    /// Handle login reply
    /// </summary>
    /// <param name="buf">Buffer</param>
    /// <returns>new Buffer</returns>
    private Buffer handleLoginReply(Buffer buf) {
        Buffer newdata = Buffer.allocate();

        byte[] foodgroup = buf.getBytes(2);
        int req_id = buf.getInt();

        // The header is rebuilt as family 0x17 and subtype 0x03, and every TLV is re-emitted after
        // it, including changed ones.
        newdata.putShort(0x17).putShort(0x03).put(foodgroup).putInt(req_id);

        while(buf.hasRemaining()) {
            TLV tlv = (TLV)new TLV().read(buf);
            if (tlv.getType() == 0x0001) {
                // A login reply marks the session as not ICQ, while the server-close path sets the
                // flag to true.
                m_icq = false;
                handleScreenNameTLV(tlv);
            }
            if (tlv.getType() == 0x0005) {
                m_icq = false;
                handleBOSServerTLV(tlv);
            }
            tlv.write(newdata);
        }

        return newdata;
    }

    /// <summary>
    /// Get userid from the outer user info
    /// </summary>
    /// <param name="buf"></param>
    /// <returns></returns>
    private string getUserIDFromUserInfo(Buffer buf) {
        // The sender's user info is a one-byte-length screen name, a warning level and a counted
        // list of TLVs. All of it is consumed so the buffer ends up at the message TLVs.
        string peer = Helper.toString(buf.getByteArray(1)); // userid info

        buf.getUShort();    // warning level
        int count = buf.getUShort();
        for(int j = 0; j < count; j++) {
            new TLV().read(buf);
        }

        return peer;
    }

    /// <summary>
    /// Handle ICBM message which wraps IM message
    /// ICBM:: Family(2):0x4, Subtype1(2): 0x7, Subtype2:(8) x is zero, Subtype3(2): Channel type, ...TLVs
    /// </summary>
    /// <param name="buf">Buffer</param>
    /// <param name="client">true if emitted by client</param>
    /// <returns>Buffer for replacement of existing data</returns>
    private Buffer handleICBM(Buffer buf, bool client) {
        // The flags, request id and 8-byte cookie are read only to advance the buffer; the channel
        // type that follows chooses the handler.
        byte[] foodgroup = buf.getBytes(2);
        int req_id = buf.getInt();
        byte[] cookie = buf.getBytes(8);
        int etype = buf.getUShort();

        if (etype == 0x1) {
            return handleMessage(buf, client);
        }

        if (etype == 0x2) {
            return handleRTFMessage(buf, client);
        }

        // Channels other than 1 and 2 return null, which leaves the ICBM unchanged.
        return null;
    }

    private string convertFromRTF(string msg) {
        if (msg.StartsWith("{\\rtf")) {
            int p1 = msg.IndexOf("\\par");
            // Example: "{\rtf1 x\par hello\par" yields "hello", the text between the space after
            // the first \par and the second \par.
            int p2 = msg.IndexOf(" ", p1 + 1);
            int p3 = msg.IndexOf("\\par", p2 + 1);
            if (p1 > 0 && p2 > 2 && p3 > 0) {
                int n = p2 + 1;
                msg = msg.Substring(n, p3 - n);
            }
        }

        return msg;
    }


    /// <summary>
    /// Transform message from client to server
    /// </summary>
    /// <param name="to">receiver</param>
    /// <param name="msg">message</param>
    /// <param name="plaintext">it's either plain text if true; html text if false</param>
    private string transformClientMsg(string to, string msg, bool plaintext) {
        // Until the userid is known, messages pass through unchanged.
        if (m_userid == null) {
            return msg;
        }

        if(!isMessageAllowed(cAIMAllowConf(), protocol(), m_userid, to)) {
            return notAllowedIMMsg();
        }

        RTFMsg rmsg = new RTFMsg(msg);

        msg = rmsg.msg;
        // The RTF body has been reduced to text, so from here on the message is treated as plain
        // text and the HTML branches below are not taken.
        plaintext = true;

        if (isMessageBlockEnabled(protocol())) {
            // A blocked message is replaced in whole by the blocked notice and is not sent on.
            if (m_archive.isAIMMessageBlocked(m_userid, msg)) {
                return blockedMsgContent();
            }
        }

        string newmsg = getContentPolicyChange(protocol(), m_userid, to, msg);
        if (newmsg != null) {
            if (plaintext) {
                msg = newmsg;
            } else {
                msg = "<html><body>" + newmsg + "</body></html>";
            }
        }

        // Replacements are applied before encryption, so the encrypted text already contains them.
        msg = LookupCapability.cArchive().replace(msg);
        TransformResult tres = m_transformer.encryptMsg(protocol(), m_userid, to, msg);
        if (tres.isSecured()) {
            return tres.getMsg() + rmsg.suffix;
        }

        // The secure-IM link is offered only when no content policy changed the text and
        // encryption did not apply.
        if (newmsg == null && isSendSecureIMLink(protocol(), m_userid, to)) {
            return secureIMLink(protocol(), m_userid, to);
        }

        if (isNotifExternalOnStateChange(protocol(), m_userid, to, tres)) {
            if (plaintext) {
                return "\r\n" + externalNotifMsg(tres.isArchived()) + "  \r\n\r\n" + Helper.stripHTML(tres.getMsg()) + rmsg.suffix;
            }
            return "<html><body><br>" + externalNotifMsg(tres.isArchived()) + "<br><br>"+ Helper.stripHTML(tres.getMsg()) + "</body></html>";
        }

        // For unchanged RTF messages the original RTF is sent back, which keeps the formatting
        // that was stripped for processing.
        if (rmsg.rtf) {
            return rmsg.origmsg;
        }

        return tres.getMsg();
    }

    /// <summary>
    /// Transform message from server to client
    /// </summary>
    /// <param name="from">sender</param>
    /// <param name="msg">message</param>
    /// <param name="plaintext">it's either plain text if true; html text if false</param>
    private string transformServerMsg(string from, string msg, bool plaintext) {
        if (m_userid == null) {
            return msg;
        }

        if(!isMessageAllowed(cAIMAllowConf(), protocol(), from, m_userid)) {
            return notAllowedIMMsg();
        }

        RTFMsg rmsg = new RTFMsg(msg);
        msg = rmsg.msg;
        plaintext = true;

        // Decryption runs before the block check, so the word block is tested against the plain
        // text.
        TransformResult tres = m_transformer.decryptMsg(protocol(), from, m_userid, msg);

        if (isMessageBlockEnabled(protocol())) {
            if (m_archive.isAIMMessageBlocked(m_userid, tres.getMsg())) {
                return blockedMsgContent();
            }
        }

        if (isNotifInternalOnStateChange(protocol(), from, m_userid, tres)) {
            if (plaintext) {
                return "\r\n" + internalNotifMsg(tres) + "  \r\n\r\n" + Helper.stripHTML(tres.getMsg()) + rmsg.suffix;
            }
            return "<html><body><br>" + internalNotifMsg(tres) + "<br><br>"+ Helper.stripHTML(tres.getMsg()) + "</body></html>";
        }

        if (tres.isSecured()) {
            return tres.getMsg() + rmsg.suffix;
        }

        // Messages that were not secured go back exactly as received, including RTF.
        return rmsg.origmsg;
    }

    /// <summary>
    /// Handle RTF message
    /// </summary>
    /// <param name="buf">message buffer</param>
    /// <param name="client">flag to indicate if it is client or server message</param>
    /// <returns>new buffer for replacement of existing data</returns>
    private Buffer handleRTFMessage(Buffer buf, bool client) {
        // The client side names the recipient as a one-byte-length string; the server side names
        // the sender inside the user info.
        string peer = client ? Helper.toString(buf.getByteArray(1)) : getUserIDFromUserInfo(buf); // userid info

        Buffer newbuf = Buffer.allocate();   // outer buffer
        // Copies the SNAC header and peer fields already read, so only the TLVs that follow get
        // rebuilt.
        newbuf.put(buf.getBytes(0, buf.position()));

        while(buf.hasRemaining()) {
            TLV tlv = (TLV)(new TLV().read(buf));
            log().debug("ICBM type=" + tlv.getType() + ", " + buf.remaining());
            if (tlv.getType() == 0x05) {
                // TLV (n(2) d(n))
                Buffer innerbuf = Buffer.wrap(tlv.getValue()).bigEndian();
                int nshort = innerbuf.getUShort();
                innerbuf.skip(8);
                byte[] guid = innerbuf.getBytes(0x10);
                int p = innerbuf.position();
                // Only TLV 0x05 rendezvous data carrying this capability GUID is treated as
                // channel-2 message data.
                if ("094613494c7f11d18222444553540000".Equals(Helper.toHex(guid))) {
                    Buffer newdata = parseChannel2MsgData(peer, client, innerbuf);
                    // Keeps the rendezvous prefix up to the GUID and swaps in the rebuilt TLVs
                    // that follow it.
                    tlv.setValue(Helper.cat(innerbuf.getBytes(0, p), newdata.flip().getRemaining()));
                }
            }
            tlv.write(newbuf);
        }

        return newbuf;
    }

    /// <summary>
    /// Channel2 Message Data
    /// tlv.type(2).length(2).value(length) which lives in some other buffer
    /// value - Channel2 msg data which consist of many TLVs just as 
    /// 05 00 1600  094613494c7f11d18222444553540000 
    /// 0a 00 04  000e48c001    # id-cookie
    /// 0f 00 00 
    /// 10 00 02 0009 
    /// 2711                # tlv-0x2711 ICQIMData   70 bytes
    ///     2a00
    ///     0e303131373030303030320000000000000000000000  
    ///     2300 33 
    ///     0200 33 
    ///         0100 0e 48c0c0c0c0c000000000080000000000   - field 1
    ///         0800 e2 03 31 75080b2a0e01030c03440745736f6d65206d65737361676500...   - field 2, User.sendMessage
    ///         03f0  ffffff    # field 3
    ///     0c00 0400 0000001a   # field 12 - Protocol version
    /// </summary>
    /// <param name="peer">peer userid</param>
    /// <param name="client">client message</param>
    /// <param name="outer">Outer buffer</param>
    /// <returns></returns>
    private Buffer parseChannel2MsgData(string peer, bool client, Buffer outer) {
        Buffer newouter = Buffer.allocate().setAutoIncrEnabled(true);
        while(outer.hasRemaining()) {
            TLV tlv2 = (TLV)new TLV().read(outer);

            if(tlv2.getType() == 0x2711) {
                // type(2): 0x01 or 0x02, priority(2): 0x0001 | 0x0100, idlen(2): nn(2), idlenhex(nn):..., 
                // reason(2):0, #fields(2):0x2, ListHowMany(1):0x2, ...
                Buffer buf = Buffer.wrap(tlv2.getValue()).littleEndian();
                buf.getUShort();
                buf.getUShort();
                buf.getBytes(0x10);
                // Fixed skips reach the length-prefixed id; the positions are taken from the
                // layout above.
                buf.skip(9);
                buf.position();
                int hexlen = buf.getUShort();
                buf.skip(hexlen);
                int howmany = buf.getUByte();
                buf.getUByte();   // null

                // Only a field count of 1 is rewritten; other counts are re-emitted unchanged.
                if (howmany == 0x01) {
                    buf.getUShort();   // offset (2)
                    buf.getUShort();   // length (2)

                    int p = buf.position();
                    // Reads a null-terminated string with a 2-byte length. The text before it is
                    // copied back as is, and the bytes after it are appended after the rewritten
                    // string.
                    string msg = BufHelper.readString(buf, false, true);
                    msg = client ? transformClientMsg(peer, msg, true) : transformServerMsg(peer, msg, true);
                    Buffer newdata = Buffer.allocate().setAutoIncrEnabled(true).littleEndian();   // data buffer
                    newdata.put(buf.getBytes(0, p));

                    BufHelper.writeString(newdata, msg, false, true);
                    newdata.put(buf.getRemaining());

                    tlv2.setValue(newdata.flip().getRemaining());
                    newdata.done();
                }
            }
            tlv2.write(newouter);
        }

        return newouter;
    }

    /// <summary>
    /// Handle message body with embedded TLV
    /// </summary>
    /// <param name="buf">message buffer</param>
    /// <param name="client">flag to indicate if it is client or server message</param>
    /// <returns>new buffer for replacement of existing data</returns>
    private Buffer handleMessage(Buffer buf, bool client) {
        string peer = client ? Helper.toString(buf.getByteArray(1)) : getUserIDFromUserInfo(buf); // userid info

        // Starts at 4096 bytes; it is not put into auto-increment mode, unlike the channel-2
        // buffers.
        Buffer newbuf = Buffer.allocate(4096);   // outer buffer
        newbuf.put(buf.getBytes(0, buf.position()));

        while(buf.hasRemaining()) {
            TLV tlv = (TLV)(new TLV().read(buf));
            log().debug("ICBM type=" + tlv.getType() + ", " + buf.remaining());
            if (tlv.getType() == 0x2) {
                Buffer innerbuf = Buffer.wrap(tlv.getValue()).bigEndian();
                Buffer newdata = Buffer.allocate(4096).bigEndian();   // data buffer
                while(innerbuf.hasRemaining()) {
                    TLV inner = (TLV)(new TLV().read(innerbuf));
                    if (inner.getType() == 0x0101) {
                        byte[] vals = inner.getValue();
                        if (vals != null && vals.Length >= 4) {
                            // The first 4 bytes of TLV 0x0101 come before the text and are kept
                            // unchanged; values shorter than 4 bytes are left untouched.
                            byte[] tlvprefix = new byte[] { vals[0], vals[1], vals[2], vals[3] };
                            string msg = Helper.toString(vals, 4, vals.Length - 4);
                            msg = client ? transformClientMsg(peer, msg, false) : transformServerMsg(peer, msg, false);
                            inner.setValue(Helper.cat(tlvprefix, Helper.getBytes(msg)));
                        }
                    }
                    inner.write(newdata);
                }

                // The new length comes from the write position, so a transformed message of a
                // different size still gets a correct outer TLV length.
                tlv.setValue(newdata.getBytes(0, newdata.position()));
                newdata.done();
            }
            tlv.write(newbuf);
        }

        return newbuf;
    }

	/// <summary>Don't want to use the extern interface because of transferring a connection</summary>
    public override bool isProcessingDone() {
        return m_processingDone;
    }


    public override void dispose() {
        try {
            // Ends the account handler only if this connection still owns the announcement; after
            // a hand-off newFactory owns it. Exceptions are swallowed so disposal does not fail.
            if (m_announcedAcct && m_userid != null) {
                m_transformer.endAccountHandler(protocol(), m_userid, m_uniqueID);
            }
        } catch(Exception) {}
    }

    /// <summary>
    /// Read buffers are not auto-grown for this protocol; frames are checked with affirmRemaining
    /// instead.
    /// </summary>
    public override bool isAutoIncrReadBuffer() { return false; }

	/// <summary>AIMPacket constructor</summary>
	/// <param name="controller">ListenerController</param>
	/// <param name="transformer">Crypto transformer</param>
	public AIMPacketFactory(ListenerController controller, Crypto transformer) {
        m_controller = controller;
        m_transformer = transformer;
        m_archive = m_transformer.getArchive();
    }

    private string m_userid = null;
    private bool m_icq = false;
    private ListenerController m_controller;
    private Crypto m_transformer;
    private MsgArchive m_archive;
    private bool m_processingDone = false;
    private bool m_announcedAcct = false;

    private string protocol() { return Constants.PROTO_AIM; }


    /// <summary>
    /// Extracts the text between the first two \par markers of an RTF message. suffix adds CRLF
    /// back to transformed text only when RTF was detected.
    /// </summary>
    public class RTFMsg {
        public string msg;
        public string origmsg;
        public bool rtf;
        public string suffix;
        public RTFMsg(string msg) {
            origmsg = msg;
            rtf = false;
            if (msg.StartsWith("{\\rtf")) {
                int p1 = msg.IndexOf("\\par");
                int p2 = msg.IndexOf(" ", p1 + 1);
                int p3 = msg.IndexOf("\\par", p2 + 1);
                // If the markers are missing, rtf stays false and msg keeps the full original
                // text.
                if (p1 > 0 && p2 > 2 && p3 > 0) {
                    int n = p2 + 1;
                    msg = msg.Substring(n, p3 - n);
                    rtf = true;
                }
            }
            this.msg = msg;
            suffix = rtf ? "\r\n" : "";
        }
    }
}

}
