/*
 * Internal enum of four status results: OK, continue needed, message incomplete and close.
 */
namespace Org.Mentalis.Security.Ssl {
	internal enum SslStatus {
		OK = 0,
		ContinueNeeded = 1,
		MessageIncomplete = 2,
		Close = 3
    }
}
