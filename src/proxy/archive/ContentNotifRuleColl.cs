using System;
using System.Text;
using System.Collections;

using dorsalin.log;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.archive {
/// <summary>
/// Content rule notif collection impl
/// </summary>
public class ContentNotifRuleColl : BasePDU
{
    /// <summary>Add a rule</summary>
    /// <param name="r">rule to add</param>
    public ContentNotifRuleColl add(ContentNotifRule r) { string name = r.getName(); m_map[(object)name] = (object)r; return this; }

    /// <summary>Remove a rule by name</summary>
    /// <param name="name">rule name</param>
    public ContentNotifRuleColl remove(string name) { m_map.Remove((object)name); return this; }

    /// <summary>
    /// Get rule by name
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public ContentNotifRule getRule(string name) { return (ContentNotifRule)m_map[(object)name]; }

	/// <summary>Read the content notif rule collection PDU from the buffer</summary>
	/// <param name="buf">The Buffer to read from</param>
	/// <returns>The collection</returns>
	public override dorsalin.util.PDU read(Buffer buf) {
		// An empty buffer yields an empty collection instead of a read error.
		if (buf.hasRemaining()) {
			int n = buf.getUByte();
			for (int i = 0; i < n; i++) {
				ContentNotifRule r = new ContentNotifRule();
                r.read(buf);
                string name = r.getName();
                // Duplicate names in the input keep the last rule read.
                m_map[(object)name] = (object)r;
			}
		}
		return this;
	}
	
	/// <summary>Write the collection PDU to the buffer</summary>
	/// <param name="buf">Buffer to write the PDU to.</param>
	/// <returns>The Collection</returns>
    public override dorsalin.util.PDU write(Buffer buf)
    {
        string[] names = getRuleNames();

        // The rule count is written as one byte, so the format holds at most 255 rules.
        buf.put((byte)(names.Length));
        for (int i = 0; i < names.Length; i++)
        {
            string name = names[i];
            ContentNotifRule r = (ContentNotifRule)m_map[(object)name];
            r.write(buf);
        }

		return this;
	}

    /// <summary>get rule names in sorted order</summary>
    public string[] getRuleNames() {
        string[] names = new string[m_map.Count];
        m_map.Keys.CopyTo(names, 0);
        // The names are sorted so that write and ToString produce a stable order from the
        // unordered hashtable.
        Array.Sort(names);
        return names;
    }

	/// <summary>To string method</summary>
	/// <returns>The string representation</returns>
	public override string ToString() {
        StringBuilder sb = new StringBuilder();
        string[] names = getRuleNames();
		sb.Append("rules=" + names.Length);
        for (int i = 0; i < names.Length; i++) {
            string name = names[i];
            ContentNotifRule r = (ContentNotifRule)m_map[(object)name];
            sb.Append(", {" + r.ToString() + "}");
        }
		return sb.ToString();
	}

	/// <summary>
	/// ContentNotifRuleColl constructor.
	/// </summary>
    public ContentNotifRuleColl()
    {
    }

    /// <summary>
    /// The synchronized wrapper makes single calls thread-safe, but a names snapshot followed by
    /// lookups is not atomic.
    /// </summary>
    private Hashtable m_map = Hashtable.Synchronized(new Hashtable());
}
}
