/*
 * Interface that hands out a PacketFactory through getFactory.
 */
namespace dorsalin.util {
	public interface FactoryCreator {
		PacketFactory getFactory();
	}
}
