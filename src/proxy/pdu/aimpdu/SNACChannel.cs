using System;
using System.Text;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.pdu.aimpdu
{
	public class SNACChannel : BasePDU
	{
		private byte[] PROTOCOLID = Helper.fromHex ("2a");
		private byte[] CHANNELID = Helper.fromHex ("02");

		private short sequenceNumber;
		private byte[] data;
		
		public short getSequenceNumber()
		{
			return sequenceNumber;
		}
	
		public SNACChannel setSequenceNumber(short sequenceNumber)
		{
			this.sequenceNumber = sequenceNumber;
			return this;
		}
	
		public byte[] getData()
		{
			return data;
		}
	
		public SNACChannel setData(byte[] data)
		{
			this.data = data;
			return this;
		}
	
		public override PDU read(Buffer buf)
		{
			Encoding enc = new UTF8Encoding();
			// A frame must start with the protocol byte and then the channel byte. affirm rejects
			// anything else before the sequence number is read.
			affirm (Helper.compare (buf.getBytes (PROTOCOLID.Length),PROTOCOLID), "failed to read PROTOCOLID");
			affirm (Helper.compare (buf.getBytes (CHANNELID.Length),CHANNELID),  "failed to read CHANNELID");
			sequenceNumber = buf.getShort ();
			// Read and written with the same width argument 2, so read and write stay symmetric.
			data = buf.getByteArray (2);

			return this;
		}
	
		public override PDU write(Buffer buf)
		{
			Encoding enc = new UTF8Encoding();
			buf.put (PROTOCOLID);
			buf.put (CHANNELID);
			buf.putShort (sequenceNumber);
			buf.putByteArray (data,2);
			return this;
		}

		public override String ToString ()
		{
			StringBuilder buf = new StringBuilder ();
			buf.Append(" sequenceNumber=[" + sequenceNumber + "]");
			buf.Append(" data=[" + data + "]");
			return buf.ToString ();
		}
	}
}
