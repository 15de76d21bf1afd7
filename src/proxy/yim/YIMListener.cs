using dorsalin.proxy.core;
using dorsalin.util;

namespace dorsalin.proxy.yim
{
	public class YIMListener : ListenerImpl
	{
		public YIMListener() : base(new YIMProxyFactoryCreator())
		{
			closeTimeMSec = 900000;
		}
	}
}
