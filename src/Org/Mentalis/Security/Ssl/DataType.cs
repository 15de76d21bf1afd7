/*
 * Internal enum separating application data (0) from protocol data (1).
 */
namespace Org.Mentalis.Security.Ssl {
	internal enum DataType {
		ApplicationData = 0x00,
		ProtocolData = 0x01
    }
}
