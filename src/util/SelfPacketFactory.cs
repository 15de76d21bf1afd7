namespace dorsalin.util {
	/// <summary>
	/// A FactoryCreator that hands out one prebuilt factory, for a listener that serves a single
	/// redirected connection.
	/// </summary>
	public class SelfPacketFactory : FactoryCreator {
		private PacketFactory m_factory;

		public SelfPacketFactory(PacketFactory factory) {
			m_factory = factory;
		}

		public PacketFactory getFactory() {
			return m_factory;
		}
	}
}
