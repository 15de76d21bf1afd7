/*
 * Byte-backed enum of handshake message types. The top three values, 0xfd to 0xff, are internal
 * control markers rather than message types seen on the wire.
 */
namespace Org.Mentalis.Security.Ssl.Shared {
	internal enum HandshakeType : byte {
		HelloRequest = 0x00,
		ClientHello = 0x01,
		ServerHello = 0x02,
		Certificate = 0x0B,
		ServerKeyExchange = 0x0C,
		CertificateRequest = 0x0D,
		ServerHelloDone = 0x0E,
		CertificateVerify = 0x0F,
		ClientKeyExchange = 0x10,
		Finished = 0x14,
		ShuttingDown = 0xfd,	// internal control
		ChangeCipherSpec = 0xfe, // internal control
		Nothing = 0xff			// internal control
    }
}
