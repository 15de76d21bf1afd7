/*
 * Groups the protocol's exception types as nested classes, each keeping the values it was built
 * from in public fields. LoginFailed and Redirect also put those values into their message text.
 */
using System;
using dorsalin.log;

namespace dorsalin.agent.msn {
    public class MSNException {
	    public class LoginFailed : Exception {
            public string userid, line;
		    public LoginFailed(string userid, string line) : base("userid=" + userid  + ", reponse=" + line) {
                this.userid = userid;
                this.line = line;
    		}
	    }
	    public class Redirect : Exception {
            public string host;
            public int port;
		    public Redirect(string host, int port) : base("host=" + host + ", port=" + port) {
                this.host = host;
                this.port = port;
	    	}
	    }
	    public class ReconnectAndSendMsg : Exception {
            public string msg;
		    /// <summary>
		    /// Keeps the text only in msg; the base exception message stays the default.
		    /// </summary>
		    public ReconnectAndSendMsg(string msg) {
                this.msg = msg;
    		}
	    }
	    public class SBClose : Exception {
		    public SBClose() {}
    	}
    }
}
