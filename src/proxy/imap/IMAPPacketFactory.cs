/*
 * Watches the lines of an IMAP session and decrypts protected message bodies as the server sends
 * them. Client lines pass through unchanged. A server FETCH line that mentions BODY starts a
 * message and resets all per-message fields. Header lines then supply the sender, the subject and
 * a count of hex lines that follow the blank line ending the header. Each of those hex lines is
 * decoded, and one addressed to the registered user yields a message id that is used to fetch a
 * key from the transformer. The key then decrypts each remaining body line until a FETCH line
 * starts the next message. The fields carry this state from one call to the next, so each factory
 * must see one session's lines in order.
 */
using System;
using System.Net.Sockets;
using dorsalin.util;
using dorsalin.net;
using dorsalin.framework;
using dorsalin.proxy.security;
using dorsalin.proxy.pdu;
using dorsalin.proxy.kd;
using dorsalin.proxy.core;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.imap
{
///<summary>
///IMAP packet factory.<p>
///</summary>
public class IMAPPacketFactory : BasePacketFactory
{
    private ListenerController  m_controller;
    private Crypto         m_transformer;
    private bool            m_msgStarted = false;
    private bool            m_msgHdrDone = false;
    private string          m_subject = null;
    private string          m_from = null;
    private int             m_rcptMsgIDCount;
    private byte[]          m_encKey;

    /// <summary>
    /// The controller is stored but not used by the packet logic below; the transformer does the
    /// key lookups, decryption and archive records.
    /// </summary>
    public IMAPPacketFactory(ListenerController controller, Crypto transformer)
    {
        m_controller = controller;
        m_transformer = transformer;
   }
     
   /// <summary>
   /// The registered email is both the prefix that marks a hex line meant for this user and the
   /// recipient passed to the key lookup.
   /// </summary>
   public override string getUserID()
   {
        return ComponentRegistry.getRegisteredEmail();
   }

   /// <summary>
   /// Public entry point; debug is always true here, so every PDU is logged once after the real
   /// parse runs.
   /// </summary>
   public override PDU createProtocolPacket (Buffer buf, bool client, Ref flowArg, BoolRef forwardPDU)
   {
        return createProtocolPacket ( buf, client, flowArg, forwardPDU, true);
   }

   private PDU createProtocolPacket (Buffer buf, bool client, Ref flowArg, BoolRef forwardPDU, bool debug)
   {
        // The debug pass calls itself with debug false, which does the work, then logs the result
        // with a "C: " prefix for client lines or "S: " for server lines.
        if (debug)
        {
            PDU pdu = createProtocolPacket (buf, client, flowArg, forwardPDU, false);
            log().info ((client?"C: ": "S: ")+pdu.ToString());
            return pdu;
        }
        buf.position();
        LinePDU ipp = new LinePDU();
        ipp.read (buf);
        if (client)
            return ipp;
        String line = ipp.getLine();
        // Both tests are case-sensitive and need a position above zero, so a line that begins with
        // FETCH does not count; "* 3 FETCH (BODY[] {512}" matches.
        if (line.IndexOf("FETCH")>0 && line.IndexOf("BODY")>0)
        {
            m_msgStarted = true;
            m_msgHdrDone = false;
            m_subject = null;
            m_from = null;
            m_rcptMsgIDCount = 0;
            m_encKey = null;
            return ipp;
        }
        // Server lines outside a fetched message, and every line after a hex decode or decrypt
        // failure, pass through untouched.
        if (!m_msgStarted)
        {
            return ipp;
        }
        if (m_msgHdrDone)
        {
            // Body lines covered by the header's count are hex-encoded recipient records, not
            // message text.
            if (m_rcptMsgIDCount > 0)
            {
                try
                {
                    line = Helper.strFromHex (line);
                }
                catch (Exception)
                {
                    // If a line cannot be hex-decoded, the message is dropped from tracking and
                    // that line and all later ones pass through until the next FETCH.
                    m_msgStarted = false;
                    return ipp;
                }
                if (line.StartsWith(getUserID()))
                {
                    int colonPos = line.LastIndexOf(':')+1;
                    string _msgID = line.Substring (colonPos).Trim();
                    byte[] key = m_transformer.getKey (Constants.PROTO_MAIL, m_from, getUserID(), _msgID);
                    if (key != null)
                    {
                        m_encKey = key;
                    }
                }
                m_rcptMsgIDCount--;
                // The record line is returned as a NoopPDU rather than as the original line,
                // whether or not it matched.
                return new NoopPDU();
            }
            // With no key found among the records, the body is passed on as it arrived.
            if (m_encKey == null)
            {
                return ipp;
            }
            try
            {
                line = m_transformer.decrypt (line, m_encKey);
            }
            catch (Exception)
            {
                // On decrypt failure, tracking stops and the receipt is sent to the archive; line
                // still holds the received text, so it is forwarded as is.
                m_msgStarted = false;
                m_transformer.getArchive().recv (Constants.PROTO_MAIL, 
                    m_from, getUserID(), m_subject, m_encKey!=null);
            }
            ipp.setLine (line);
            return ipp;
        }
        String origline = line;
        // Header names are matched on the lower-cased copy, so m_from ends up lower-case while
        // m_subject keeps its case from the original line.
        line = line.ToLower();
        if (line.Length==0)
        {
            log().debug ("from: "+m_from+", subject: "+m_subject);
            // The first empty line ends the header; the counted hex lines come right after it.
            m_msgHdrDone = true;
        }
        else if (line.StartsWith("subject"))
        {
            // The subject is everything after the first colon, e.g. "Subject: Re: x" gives "Re:
            // x".
            m_subject = origline.Substring(origline.IndexOf(':')+1).Trim();
        }
        else if (line.StartsWith("from"))
        {
            // A From header with an angle-bracket address keeps only the text between the last '<'
            // and the last '>', or the end of the line when no '>' follows.
            int pos = line.LastIndexOf('<');
            if (pos>=0)
            {
                pos++;
                int pos2 = line.LastIndexOf('>');
                if (pos2 < pos)
                    pos2 = line.Length;
                m_from = line.Substring(pos, pos2-pos).Trim();
            }
            else
            {
                pos = line.LastIndexOf(':')+1; // StartsWith takes care of +-1
                m_from = line.Substring(pos).Trim();
            }
        }
        else if (line.StartsWith("x-mailaegis-sym"))
        {
            // The value after the last colon is read as the number of hex record lines, e.g. a
            // value of 2 makes the next two body lines records.
            int pos= line.LastIndexOf(':')+1;
            m_rcptMsgIDCount = TypeConv.toInt(line.Substring(pos).Trim());
        }
        return ipp;
    }

    /// <summary>
    /// Returns false for every call.
    /// </summary>
    public override bool isProcessingDone()
    {
        return false;
    }

    public override void dispose()
    {
    }
    
    /// <summary>
    /// Returns true for every call.
    /// </summary>
    public override bool isAutoIncrReadBuffer()
    {
        return true;
    }
}
}
