/*
 * MSN proxy listener; its 900000 ms close time is 15 minutes.
 */
using dorsalin.proxy.core;
using dorsalin.util;

namespace dorsalin.proxy.msn 
{
	public class MSNListener : ListenerImpl 
	{
		public MSNListener() : base(new MSNProxyFactoryCreator())
		{
			closeTimeMSec = 900000;
		}
	}
}
