using System;
using System.Text;

using dorsalin.log;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.archive {
/// <summary>
/// Content notification rule impl
/// </summary>
public class ContentNotifRule : BasePDU
{
	public ContentNotifRule setName(string name) { this.name = name; return this; }
    public ContentNotifRule setKeywords(string[] keywords) { this.keywords = keywords; return this; }

    public string getName() { return name; }
    public string[] getKeywords() { return keywords; }
	
	/// <summary>Read the full PDU from the buffer</summary>
	/// <param name="buf">The Buffer to read from</param>
	/// <returns></returns>
	public override dorsalin.util.PDU read(Buffer buf) {
		name = buf.getString();
		// The keyword count is one unsigned byte, so 0 to 255 keywords.
		keywords = new string[buf.getUByte()];
		for (int i = 0; i < keywords.Length; i++) {
            keywords[i] = buf.getString();
		}
		return this;
	}
	
	/// <summary>Write the full PDU to the buffer</summary>
	/// <param name="buf">The Buffer to write the PDU to</param>
	/// <returns></returns>
	public override dorsalin.util.PDU write(Buffer buf) {
		buf.putString(name);
		// The count is cast to a byte, so more than 255 keywords would wrap and no longer match
		// the strings that follow.
		buf.put((byte)keywords.Length);
		for (int i = 0; i < keywords.Length; i++) {
			buf.putString(keywords[i]);
		}
		return this;
	}
	
	/// <summary>convert object to string</summary>
	/// <returns>string</returns>
	public override string ToString() {
        StringBuilder sb = new StringBuilder();
		sb.Append("name=" + name);
		// Assumes keywords is set; a rule that was never read or given keywords would fail here.
		for (int i = 0; i < keywords.Length; i++) {
			sb.Append(" " + keywords[i]);
		}
		return sb.ToString();
	}

    private string name;
    private string[] keywords;
}
}
