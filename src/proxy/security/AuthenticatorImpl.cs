// SKELETON(issue 4)
using System;

namespace dorsalin.proxy.security {
	public class AuthenticatorImpl : Authenticator {
		public bool authenticate(string userid, string password) { throw new NotImplementedException("SKELETON(issue 4)"); }
		public bool setPassword(string userid, string password) { throw new NotImplementedException("SKELETON(issue 4)"); }
		public bool removeUser(string userid) { throw new NotImplementedException("SKELETON(issue 4)"); }
		public bool addUser(string userid, string password) { throw new NotImplementedException("SKELETON(issue 4)"); }
	}
}
