/*
 * Internal enum choosing between encryption (0) and decryption (1).
 */
namespace Org.Mentalis.Security.Cryptography {
	internal enum CryptoMethod {
		Encrypt = 0,
		Decrypt = 1
	}
}
