/*
 * POP3 listener: builds packet factories through POP3ProxyFactoryCreator and reports that the
 * server greets first.
 */
using dorsalin.framework;
using dorsalin.proxy.core;
using dorsalin.util;

namespace dorsalin.proxy.pop3
{
	public class POP3Listener : ListenerImpl
	{
		public POP3Listener() : base(new POP3ProxyFactoryCreator()) {}

		public override bool isServerGreetingOnConnect() 
		{
			return true;
		}

	}
}
