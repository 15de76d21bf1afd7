/*
 * Internal enum naming two provider kinds by fixed integer codes, 1 and 24.
 */
namespace Org.Mentalis.Security.Cryptography {
	internal enum CryptoProvider {
		RsaFull = 1,
		RsaAes = 24
    }
}
