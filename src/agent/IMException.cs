/*
 * Defines the agent errors as classes nested inside IMException, so one catch of IMException
 * covers I/O errors, timeouts waiting for a reply, refusals reported by the server and the offline
 * case. Each subtype folds its extra details into the base message and also keeps them in fields
 * for callers that want them apart.
 */
using System;
using System.Threading;

namespace dorsalin.agent
{
	public class IMException : Exception {

		public IMException(string msg) : base(msg) {
		}

		public class IO: IMException {
			public IO(string msg) : base(msg) {}
		}

		public class Timeout : IMException {

			private string expectedPDU;
	
			/// <summary>
			/// The message is the caller's text, ": ", then the expected reply, for example "X: Y".
			/// </summary>
			public Timeout(string msg, string expectedPDU) : base(msg + ": " + expectedPDU) {
				this.expectedPDU = expectedPDU;
			}

			public Timeout(string msg, string[] expectedPDU) : base(msg + ": " + typeToString(expectedPDU)) {
				this.expectedPDU = typeToString(expectedPDU);
			}

			public Timeout(string msg, Type[] expectedType) : base(msg + ": " + typeToString(expectedType)) {
				this.expectedPDU = typeToString(expectedType);		
			}

			/// <summary>
			/// Keeps each name from its last '$' or, failing that, its last '.', and that character
			/// stays in the result: "a.b.Foo" becomes ".Foo", while a name with neither, such as
			/// "PING", stays whole.
			/// </summary>
			private static string typeToString(string[] expectedType) {
				System.Text.StringBuilder p = new System.Text.StringBuilder();
				for (int i = 0; i < expectedType.Length; i ++) {
					if (i != 0) p.Append(", ");
					string x = expectedType[i];
					int d = x.LastIndexOf('$');
					if (d == -1) d = x.LastIndexOf('.') ;
					if (d == -1) d = 0;
					x = x.Substring(d);
					p.Append(x);
				}
				return p.ToString();
			}

			/// <summary>
			/// Type.Name carries no namespace, so these names mostly pass through the string
			/// overload unchanged.
			/// </summary>
			private static string typeToString(Type[] expectedType) {
				string[] a = new string[expectedType.Length];
				for (int i = 0; i < expectedType.Length; i ++) 
					a[i] = expectedType[i].Name;
				
				return typeToString(a);
			}

			public string getExpectedResponseDescription() {
				return expectedPDU;
			}
		}

		public class NotAllowed : IMException {
			private string serverMsg;
			private string serverMsgDescription;

			/// <summary>
			/// The message is msg, the server message and its description joined by ": ".
			/// </summary>
			public NotAllowed(string msg, string serverMsg,string serverMsgDescription) : base(msg + ": " + serverMsg + ": " + serverMsgDescription) {
				this.serverMsg = serverMsg;
				this.serverMsgDescription = serverMsgDescription;
			}

			public string getServerMessage() { return serverMsg; }
			public string getServerMessageDescription() { return serverMsgDescription; }
		}

		/// <summary>
		/// Only a narrower type to catch; it adds no data to NotAllowed.
		/// </summary>
		public class MSNUserOffline : NotAllowed {
			public MSNUserOffline(string msg, string serverMsg,string serverMsgDescription) : base(msg,serverMsg,serverMsgDescription) {}
		}

		
	}
}
