/*
 * Sets up the generic listener for AIM: it uses AIM factories, a 900000 ms (15 minute) close time,
 * and server greeting on connect.
 */
namespace dorsalin.proxy.aim {
	using dorsalin.proxy.core;
	using dorsalin.util;
	using dorsalin.net;

	public class AIMListener : dorsalin.proxy.core.ListenerImpl {
		public AIMListener() : base(new AIMProxyFactoryCreator()) {
			closeTimeMSec=900000;
		}

		public override bool isServerGreetingOnConnect(){
			return true;
		}
	}
}
