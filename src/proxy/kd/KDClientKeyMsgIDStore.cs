/*
 * Holds keys and message ids that the key distribution client receives until other code picks them
 * up, and keeps a table of local accounts. start registers this store as the client's read
 * callback, so the gotPDU methods run on the reader thread while getKey and getMsgID run on
 * others. Keys are stored under "protocol:from:to:" plus the hex of a locally numbered message id;
 * message ids are stored under "protocol:from:to:" plus the key in hex. Both lookups remove what
 * they find, so each entry can be read only once. Local accounts are keyed "protocol:userid", with
 * the user id lower-cased and trimmed, and each maps to its owner's token.
 */
using System;
using System.Security.Cryptography;
using System.Threading;
using System.Collections;
using dorsalin.util;
using dorsalin.log;
using dorsalin.framework;
using dorsalin.proxy.pdu;
using dorsalin.proxy.pdu.secpdu;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.kd
{
///<summary>
///This class implements the key and message id lookup methods
///that the client can use. Also manages LOCAL database of hosted
///accounts on the client side.
///</summary>
public class KDClientKeyMsgIDStore : LogCapability, KDClientCallback, Configurable, Startable
{
    private DoubleMap   m_recvKeyMap = new DoubleMap();
    private DoubleMap   m_recvMsgIDMap = new DoubleMap();
    private Hashtable   m_localAcctMap = Hashtable.Synchronized (new Hashtable());
    private int         m_keyPollTime;
    private int         m_keyPollAttempts;
    private const String LOCALACCTVALUE = "";

    public void compact()
    {
        m_recvMsgIDMap.compact();
        m_recvKeyMap.compact();
    }

    public void configure (Configuration conf)
    {
        m_keyPollTime = conf.getChild ("poll-time").getValue().getInt();
        m_keyPollAttempts = conf.getChild ("poll-attempts").getValue().getInt();
    }

    public void start()
    {
        ((KDClient) ComponentRegistry.get("kd-client")).setReadCallback (this);
    }

    public byte[] getKey (String protocol, String from, String to, String msgid)
    {
        String key = protocol+":"+from+":"+to+":"+msgid;
        // Returns null when the key has not arrived yet or has already been taken.
        byte[] value = (byte[])m_recvKeyMap.remove (key);
        if(isDebugEnabled())
        {
            log().debug ("getKey="+msgid +" -> "+(value!=null), new Object[] {});
        }
        return value;
    }

    /// <summary>
    /// Recipients for which no message id arrives are left out of the table. All recipients share
    /// one poll budget: with poll-attempts at 3, if the first recipient uses all three sleeps, the
    /// later ones get only an immediate check.
    /// </summary>
    public Hashtable getMsgID (String protocol, String from, String[] to, byte[] key)
    {
        Hashtable tbl = new Hashtable();
        IntRef pollAttemptsRef = new IntRef(0);
        for (int i=0; i<to.Length; i++)
        {
            String msgid = getMsgID (protocol, from, to[i], key, pollAttemptsRef);
            if (msgid != null)
                tbl[to[i]] = msgid;
        }
        return tbl;
    }

    public String getMsgID (String protocol, String from, String to, byte[] key)
    {
        return getMsgID (protocol, from, to, key, new IntRef(0));
    }

    private String getMsgID (String protocol, String from, String to, byte[] key, IntRef pollAttemptsRef)
    {
        int pollAttempts = pollAttemptsRef.get();
        String keyString = protocol+":"+from+":"+to+":"+Helper.toHex (key);
        if(isDebugEnabled())
        {
            log().debug("waiting for response: "+keyString);
        }

        String msgID = (String) m_recvMsgIDMap.remove (keyString);
        // Polls up to m_keyPollAttempts times, sleeping m_keyPollTime before each check; an
        // interrupt ends the wait early.
        while (msgID == null && pollAttempts < m_keyPollAttempts)
        {
            pollAttempts ++;
            try
            {
                Thread.Sleep (m_keyPollTime);
            }
            catch (ThreadInterruptedException)
            {
                break;
            }
            msgID = (String) m_recvMsgIDMap.remove (keyString);
        }
        if (isDebugEnabled())
        {
            log().debug ("getMsgID="+keyString+ " -> "+msgID, new Object[] {});
        }
        // An empty message id string is reported as null, the same as none.
        if (msgID != null && msgID.Length == 0)
            msgID = null;
        // Passes the used count back so the next recipient of the same call starts from it.
        pollAttemptsRef.set (pollAttempts);
        return msgID;
    }

    private static int s_msgID = 0;
    public byte[] gotPDU (KEY pi)
    {
        // A process-wide counter numbers each received key, written as four big-endian bytes, e.g.
        // the first key gets 00 00 00 01.
        byte[] msgid = Buffer.allocate(4).bigEndian().putInt (++s_msgID).getBytes (0, 4);
        String msgIDString = Helper.toHex (msgid);
        String key = pi.getProtocol()+":"+pi.getFrom()+":"+pi.getTo()+":"+msgIDString;
        if (isDebugEnabled())
        {
            log().debug ("got key: "+msgIDString);
        }
        m_recvKeyMap.put (key, pi.getKey());

        return msgid;
    }

    public void gotPDU (MSGID pi)
    {
        String key = pi.getProtocol()+":"+pi.getFrom()+":"+pi.getTo()+":"
                                        +Helper.toHex(pi.getKey());
        String msgIDString = Helper.toHex (pi.getMsgID());
        if (isDebugEnabled())
        {
            log().debug ("got msgid: "+key+" -> "+msgIDString);
        }
        m_recvMsgIDMap.put (key, msgIDString);
    }

    public bool isLocalAcct (String protocol, String userid)
    {
        String key = acctID (protocol, userid);
        bool value = m_localAcctMap[key] != null;
        return value;
    }

    public void clearLocalAccts()
    {
        m_localAcctMap.Clear();
    }

    public void addLocalAcct (String protocol, String userid, String token)
    {
        userid = userid.ToLower().Trim();
        String key = acctID (protocol, userid);
        // A user id that is empty after trimming is ignored; otherwise the token replaces any
        // earlier one for the same account.
        if (userid.Length == 0)
        {
            return;
        }
        m_localAcctMap[key] = token;
    }

    public bool removeLocalAcct (String protocol, String userid, String token)
    {
        String key = acctID (protocol, userid);
        string val = (string)m_localAcctMap[key];
        // Only the holder of the matching token can remove the account, so an older owner does not
        // remove an entry added again by a newer one.
        if (val != null && val.Equals (token))
        {
            m_localAcctMap.Remove (key);
            return true;
        }
        return false;
    }

    private String acctID (String protocol, String userid)
    {
        return protocol + ":" + userid.ToLower().Trim();
    }

    public String[][] localAccts()
    {
        String[][] accts = new String[m_localAcctMap.Count][];
        int i = 0;
        foreach (String acct in m_localAcctMap.Keys)
        {
            // Splits at the first colon, so a protocol has no colon but a user id may contain one.
            int pos = acct.IndexOf(':');
            String protocol = acct.Substring(0, pos);
            String userid   = acct.Substring(pos+1);
            accts[i++] = new String[] {protocol, userid};
        }
        return accts;
    }

    public String[] getLocalUserid (String protocol)
    {
        String[][] accts = localAccts();
        ArrayList useridL = new ArrayList();
        for (int i=0; i<accts.Length; i++)
        {
            // Protocol names are compared exactly, with case.
            if (accts[i][0].Equals (protocol))
                useridL.Add (accts[i][1]);
        }
        String[] useridA = new String[useridL.Count];
        useridL.CopyTo (useridA, 0);
        return useridA;
    }
    
}
}
