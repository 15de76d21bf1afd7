using System;
using System.Text;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.aimpdu
{
	/// <summary>
	/// A type followed by a value. read and write must stay mirror images, since the value uses the
	/// same width argument 2 on both sides.
	/// </summary>
	public class TLV : BasePDU
	{
		private short type;
		private byte[] value;

		public short getType ()
		{
			return type;
		}

		public TLV setType (short type)
		{
			this.type = type;
			return this;
		}

		public byte[] getValue ()
		{
			return value;
		}

		public TLV setValue (byte[] value)
		{
			this.value = value;
			return this;
		}

		public override PDU read (Buffer buf)
		{
			Encoding enc = new UTF8Encoding();
			type = buf.getShort ();
			value = buf.getByteArray (2);

			return this;
		}

		public override PDU write (Buffer buf)
		{
			Encoding enc = new UTF8Encoding();
			buf.putShort (type);
			buf.putByteArray (value,2);
			return this;
		}

		public override String ToString ()
		{
			StringBuilder buf = new StringBuilder ();
			buf.Append(" type=[" + type + "]");
			buf.Append(" value=[" + value + "]");
			return buf.ToString ();
		}
	}
}
