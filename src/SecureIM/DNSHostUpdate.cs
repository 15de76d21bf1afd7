// SKELETON(issue 5)
using System;

namespace SecureIM
{
	public class DNSHostUpdate
	{
		public static void initFTPServer(string hostname) { throw new NotImplementedException("SKELETON(issue 5)"); }
		public static void initPOP3Server(string hostname) { throw new NotImplementedException("SKELETON(issue 5)"); }
		public static void initSMTPServer(string hostname) { throw new NotImplementedException("SKELETON(issue 5)"); }
		public static void cleanupFTPServer() { throw new NotImplementedException("SKELETON(issue 5)"); }
		public static void cleanupPOP3Server() { throw new NotImplementedException("SKELETON(issue 5)"); }
		public static void cleanupSMTPServer() { throw new NotImplementedException("SKELETON(issue 5)"); }
	}
}
