/*
 * Internal enum selecting MD5 (0) or SHA1 (1) as the hash.
 */
namespace Org.Mentalis.Security.Ssl {
	internal enum HashType {
		MD5 = 0,
		SHA1 = 1
    }
}
