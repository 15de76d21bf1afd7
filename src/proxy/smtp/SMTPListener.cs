using dorsalin.framework;
using dorsalin.proxy.core;
using dorsalin.util;

namespace dorsalin.proxy.smtp
{
	/// <summary>
	/// SMTP listener whose connections use packet factories from SMTPProxyFactoryCreator.
	/// </summary>
	public class SMTPListener : ListenerImpl
	{
		public SMTPListener() : base(new SMTPProxyFactoryCreator()) {}

		/// <summary>
		/// SMTP servers greet first, so the proxy expects the server greeting before any client
		/// command.
		/// </summary>
		public override bool isServerGreetingOnConnect()
		{
			return true;
		}
	}
}
