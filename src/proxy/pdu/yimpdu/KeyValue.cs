/*
 * Models one key and value pair as two UTF-8 strings, each followed by the same two-byte
 * delimiter. read splits them off the buffer and write appends them with the delimiter after each.
 */
using System;
using System.Text;

using dorsalin.util;
using dorsalin.proxy.yim;

using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.yimpdu
{
	public class KeyValue : BasePDU 
	{
		private string key; 
		private string value;

		public string getKey() { return key; }
		public KeyValue setKey( string key) { this.key = key; return this; }

		public string getValue() { return value; }
		public KeyValue setValue( string value) { this.value = value; return this; }

		/// <summary>
		/// The key is taken first and the value second. Both decode with a default UTF8Encoding, so
		/// invalid byte sequences become replacement characters rather than errors.
		/// </summary>
		public override PDU read(Buffer buf)
		{
			buf.setPDUFactory(YIMPDUFactory.getInstance());
			UTF8Encoding utf8Encoding = new UTF8Encoding();
			
			if (delimBytes == null) delimBytes=Helper.fromHex("c080");
			key = new String((utf8Encoding.GetChars(getDelimitedBytes(buf,delimBytes))));
			
			if (delimBytes == null) delimBytes=Helper.fromHex("c080");
			value = new String((utf8Encoding.GetChars(getDelimitedBytes(buf,delimBytes))));
							
			return this;
		}
				
		public override PDU write(Buffer buf)
		{
			buf.setPDUFactory(YIMPDUFactory.getInstance());
			UTF8Encoding utf8Encoding = new UTF8Encoding();
				
			// A null key or value throws ArgumentNullException from GetBytes, so both must be set
			// before write.
			buf.put(utf8Encoding.GetBytes(key)).put(Helper.fromHex("c080"));

			buf.put(utf8Encoding.GetBytes(value)).put(Helper.fromHex("c080"));
						
			
			return this;
		}
				
		public override String ToString()
		{
			StringBuilder buf = new StringBuilder();
			buf.Append(" key=["+key+"]");

			buf.Append(" value=["+value+"]");
						
			return buf.ToString();
		}

		private byte[] delimBytes = null;
	}
}
