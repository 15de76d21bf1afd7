/*
 * Internal enum naming three Rijndael key sizes and RC4 by fixed hexadecimal codes.
 */
namespace Org.Mentalis.Security.Cryptography {
	internal enum CryptoAlgorithm {
		Rijndael128 = 0x660E,
		Rijndael192 = 0x660F,
		Rijndael256 = 0x6610,
		RC4 = 0x6801
	}
}
