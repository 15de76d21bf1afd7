// SKELETON(issue 7)
using System;
using dorsalin.util;
using dorsalin.proxy.core;
using Buffer = dorsalin.util.Buffer;

namespace dorsalin.proxy.yim {
	public class YIMListener : ListenerImpl {
		public YIMListener() : base((FactoryCreator)null) { }
	}

	public class YIMPDUFactory : PDUFactory {
		public static YIMPDUFactory getInstance() { throw new NotImplementedException("SKELETON(issue 7)"); }
		public PDU createFromPDUOpcode(Buffer buf) { throw new NotImplementedException("SKELETON(issue 7)"); }
		public PDU writePDUOpcode(PDU pdu, Buffer buf) { throw new NotImplementedException("SKELETON(issue 7)"); }
	}
}
