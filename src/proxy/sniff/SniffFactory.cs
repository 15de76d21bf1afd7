// SKELETON(issue 10)
using System;
using dorsalin.util;

namespace dorsalin.proxy.sniff {
	public class SniffFactory {
		public void setAIMSessionID(SockAddress bos, string userid) { throw new NotImplementedException("SKELETON(issue 10)"); }
	}

	public class SnifferImpl : Sniffer {
		public void startCapture() { throw new NotImplementedException("SKELETON(issue 10)"); }
		public void stopCapture() { throw new NotImplementedException("SKELETON(issue 10)"); }
		public string[] getAdapters() { throw new NotImplementedException("SKELETON(issue 10)"); }
	}
}
