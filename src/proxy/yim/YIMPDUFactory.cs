using dorsalin.proxy.pdu.yimpdu;
using dorsalin.util;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.yim
{
	/// <summary>
	/// The key/value pairs of a messenger packet carry no opcode of their own: every PDU read from
	/// a packet body is a KeyValue, and nothing is written before one.
	/// </summary>
	public class YIMPDUFactory : PDUFactory
	{
		private static YIMPDUFactory s_instance = new YIMPDUFactory();

		public static YIMPDUFactory getInstance()
		{
			return s_instance;
		}

		public PDU createFromPDUOpcode(Buffer buf)
		{
			return new KeyValue();
		}

		public PDU writePDUOpcode(PDU pdu, Buffer buf)
		{
			return pdu;
		}
	}
}
