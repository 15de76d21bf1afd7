/*
 * Internal enum of three control requests: shutdown, renegotiate and client hello.
 */
namespace Org.Mentalis.Security.Ssl {
	internal enum ControlType {
		Shutdown = 0,
		Renegotiate = 1,
		ClientHello = 2
    }
}
