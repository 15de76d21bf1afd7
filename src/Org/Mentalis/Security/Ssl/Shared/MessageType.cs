/*
 * Internal enum telling plain-text (0) apart from encrypted (1) messages.
 */
namespace Org.Mentalis.Security.Ssl.Shared {
	internal enum MessageType {
		PlainText = 0,
		Encrypted = 1
    }
}
