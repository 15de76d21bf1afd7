/*
 * Identifies an account by a protocol name and a user id, orders accounts by protocol first and
 * then user id, and converts them to and from two string keys. The long key keeps the whole
 * protocol name. The short key keeps only the protocol's first character, and instFromKey maps
 * that character back to a full protocol name through Constants.
 */
using dorsalin.log;
using System;
using dorsalin.proxy.core;

namespace dorsalin.db
{
public class AccountID : LogCapability, IComparable
{
    protected String protocol;
    protected String userid;

    public AccountID(String protocol, String userid)
    {
        this.protocol = protocol;
        this.userid   = userid; 
    }
    
    public String getProtocol()
    {
        return protocol;
    }
    
    public String getUserid()
    {
        return userid;
    }
    
    /// <summary>
    /// Throws InvalidCastException if o is not an AccountID. Protocol decides first and user id
    /// only breaks ties, so ("a","z") sorts before ("b","a").
    /// </summary>
    public virtual int CompareTo(Object o)
    {
        AccountID accid = (AccountID)o;
        int result = protocol.CompareTo(accid.protocol);
        if (result == 0) result = userid.CompareTo(accid.userid);
        return result;
    }
    
    public String getKey()
    {
        return getKey(protocol, userid);
    }
    
    public String getLongKey()
    {
        return protocol+":"+userid;
    }
    
    public override String ToString()
    {
        return getLongKey();
    }
    
    /// <summary>
    /// Splits at the first colon only, so a user id may itself contain colons: "x:y:z" gives
    /// protocol "x" and user id "y:z". A key with no colon gives null.
    /// </summary>
    public static AccountID instFromLongKey(String key)
    {
        int idx = key.IndexOf(':');
        if (idx == -1) return null;
        return new AccountID(key.Substring(0, idx), key.Substring(idx+1));
    }
    
    /// <summary>
    /// Only the protocol's first character is kept, so an empty protocol throws.
    /// </summary>
    public static String getKey(String protocol, String userid)
    {
        return protocol[0]+":"+userid;
    }
    
    /// <summary>
    /// A key with no colon gives null, and so does a first character that matches none of the seven
    /// protocol ids.
    /// </summary>
    public static AccountID instFromKey(String key)
    {
        int idx = key.IndexOf(':');
        if (idx == -1) return null;
        String proto  = key.Substring(0, idx);
        String userid = key.Substring(idx+1);
        char id = proto[0];
        if (id == Constants.PROTO_AIM_ID)   return new AccountID(Constants.PROTO_AIM,   userid);
        if (id == Constants.PROTO_MSN_ID)   return new AccountID(Constants.PROTO_MSN,   userid);
        if (id == Constants.PROTO_YIM_ID)   return new AccountID(Constants.PROTO_YIM,   userid);
        if (id == Constants.PROTO_ICQ_ID)   return new AccountID(Constants.PROTO_ICQ,   userid);
        if (id == Constants.PROTO_MAIL_ID)  return new AccountID(Constants.PROTO_MAIL,  userid);
        if (id == Constants.PROTO_FTP_ID)   return new AccountID(Constants.PROTO_FTP,   userid);
        if (id == Constants.PROTO_GROUP_ID) return new AccountID(Constants.PROTO_GROUP, userid);
        return null;
    }    
}
}
