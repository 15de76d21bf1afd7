namespace Org.Mentalis.Security.Ssl {
	using System;

	/// <summary>
	/// Specifies the protocol key algorithm to use.
	/// </summary>
	[Flags()] 
	public enum SslAlgorithms {
		/// <summary>
		/// No algorithms.
		/// </summary>
		NONE = 0,
		/// <summary>
		/// RSA exchange, RC4 encryption using a 40-bit key, MD5 hashing.
		/// </summary>
		RSA_RC4_40_MD5 = 1 << 0,
		/// <summary>
		/// RSA exchange, RC4 encryption using a 128-bit key, MD5 hashing.
		/// </summary>
		RSA_RC4_128_MD5 = 1 << 1,
		/// <summary>
		/// RSA exchange, RC4 encryption using a 128-bit key, SHA1 hashing.
		/// </summary>
		RSA_RC4_128_SHA = 1 << 2,
		/// <summary>
		/// RSA exchange, RC2 encryption using a 40-bit key, MD5 hashing.
		/// </summary>
		RSA_RC2_40_MD5 = 1 << 3,
		/// <summary>
		/// RSA exchange, DES encryption using a 56-bit key, SHA1 hashing.
		/// </summary>
		RSA_DES_56_SHA = 1 << 4,
		/// <summary>
		/// RSA exchange, Triple DES encryption using a 168-bit key, SHA1 hashing.
		/// </summary>
		RSA_3DES_168_SHA = 1 << 5,
		/// <summary>
		/// RSA exchange, DES encryption using a 40-bit key, SHA1 hashing.
		/// </summary>
		RSA_DES_40_SHA = 1 << 6,
		/// <summary>
		/// RSA exchange, AES encryption using a 128-bit key, SHA1 hashing.
		/// </summary>
		RSA_AES_128_SHA = 1 << 7,
		/// <summary>
		/// RSA exchange, AES encryption using a 256-bit key, SHA1 hashing.
		/// </summary>
		RSA_AES_256_SHA = 1 << 8,
		/// <summary>
		/// Do not use compression.
		/// </summary>
		NULL_COMPRESSION = 1 << 20,
		/// <summary>
		/// Only use secure ciphers.
		/// </summary>
		SECURE_CIPHERS = (1 << 20) + (1 << 8) + (1 << 7) + (1 << 5) + (1 << 2) + (1 << 1),
		/// <summary>
		/// All algorithms.
		/// </summary>
		ALL = Int32.MaxValue
    }
}
