/*
 * Byte-backed enum of the two alert severities, warning (1) and fatal (2).
 */
namespace Org.Mentalis.Security.Ssl.Shared {
	internal enum AlertLevel : byte {
		Warning = 1,
		Fatal = 2
    }
}
