// SKELETON(issue 7)
using System;
using dorsalin.util;
using dorsalin.proxy.core;

namespace dorsalin.proxy.smtp {
	public class SMTPListener : ListenerImpl {
		public SMTPListener() : base((FactoryCreator)null) { }
	}
}
