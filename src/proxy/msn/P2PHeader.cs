using dorsalin.util;

namespace dorsalin.proxy.msn
{
	/// <summary>
	/// 48 bytes: 4+4+8+8+4+4+4+4+8. Read and write must keep the same field order. Byte order
	/// follows the buffer, which callers set to little-endian.
	/// </summary>
	public class P2PHeader : BasePDU
	{
		public int sessionID;
		public int msgID;
		public long offset;
		public long totalSize;
		public int packetSize;
		public int flags;
		public int ackSessionID;
		public int ackUniqueID;
		public long ackDataSize;

		public override PDU read(Buffer buf)
		{
			sessionID = buf.getInt ();
			msgID = buf.getInt ();
			offset = buf.getLong ();
			totalSize = buf.getLong ();
			packetSize = buf.getInt ();
			flags = buf.getInt ();
			ackSessionID = buf.getInt ();
			ackUniqueID = buf.getInt ();
			ackDataSize = buf.getLong ();
			return this;
		}

		public override PDU write(Buffer buf)
		{
			buf.putInt (sessionID);
			buf.putInt (msgID);
			buf.putLong (offset);
			buf.putLong (totalSize);
			buf.putInt (packetSize);
			buf.putInt (flags);
			buf.putInt (ackSessionID);
			buf.putInt (ackUniqueID);
			buf.putLong (ackDataSize);
			return this;
		}
	}
}
