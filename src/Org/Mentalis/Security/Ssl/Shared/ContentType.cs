/*
 * Byte-backed enum of record content types, numbered 0x14 through 0x17 in order.
 */
namespace Org.Mentalis.Security.Ssl.Shared {
	internal enum ContentType : byte {
		ChangeCipherSpec = 0x14,
		Alert = 0x15,
		Handshake = 0x16,
		ApplicationData = 0x17
    }
}
