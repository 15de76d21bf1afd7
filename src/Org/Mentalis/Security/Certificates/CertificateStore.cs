using System;

namespace Org.Mentalis.Security.Certificates {
    /// <summary>
    /// AuthType represents the SSL specification that is used within the SSL connection.
    /// </summary>
    public enum AuthType : int {
        /// <summary>Specifies the client SSL specification.</summary>
        Client = 1 /* AUTHTYPE_CLIENT */,
        /// <summary>Specifies the server SSL specification.</summary>
        Server = 2 /* AUTHTYPE_SERVER */
    }

    /// <summary>
    /// HashType specifies the hash algorithm that is used.
    /// </summary>
    public enum HashType : int {
        /// <summary>Secure Hashing Algorithm 1.</summary>
        SHA1    = 3,
        /// <summary>Message Digest algorithm number 5.</summary>
        MD5     = 4,
        /// <summary>Default. Same value as SHA1.</summary>
        Default = 3
    }

    /// <summary>
    /// KeyUsage specifies the intended use of the Certificate's public key.
    /// </summary>
    [Flags]
    public enum KeyUsage : int {
        /// <summary>The encryption of user data, but not keys or other security information.</summary>
        DataEncipherment = 0x10,
        /// <summary>For verifying digitally signed documents.</summary>
        DigitalSignature = 0x80,
        /// <summary>Public key is for key agreement.</summary>
        KeyAgreement     = 0x08,
        /// <summary>Certificate signing bit.</summary>
        KeyCertSign      = 0x04,
        /// <summary>For encrypting keys for secure key delivery reasons.</summary>
        KeyEncipherment  = 0x20,
        /// <summary>For verifying digitally signed documents for non-repudiation of origin.</summary>
        NonRepudiation   = 0x40,
        /// <summary>Certificate revocation signing bit.</summary>
        CrlSign          = 0x02
    }

    /// <summary>
    /// CertificateChainOptions determines how a certificate chain is built.
    /// </summary>
    public enum CertificateChainOptions : int {
        /// <summary>Use default options. The chain is built using the default rules of the CAPI engine.</summary>
        Default                        = 0,
        /// <summary>Checks the revocation status of the end certificate only.</summary>
        RevocationCheckEndCert         = 0x10000000,
        /// <summary>Checks the revocation status of the complete chain.</summary>
        RevocationCheckChain           = 0x20000000,
        /// <summary>Checks the revocation status of the complete chain, but excludes the root of the chain.</summary>
        RevocationCheckChainExcludeRoot= 0x40000000,
        /// <summary>Use the updated cache for certificates that were retrieved through HTTP.</summary>
        RevocationCacheEndCert         = 0x00000001,
        /// <summary>Only read revocation information from the cache.</summary>
        RevocationCheckCacheOnly       = unchecked((int)0x80000000),
        /// <summary>Only read certificates from the cache, do not query for new certificates.</summary>
        CacheOnlyUrlRetrieval          = 0x00000004,
        /// <summary>Prior to Windows 2000, the result of a non-high quality URL retrieval is returned.</summary>
        DisablePass1QualityFiltering   = 0x00000040,
        /// <summary>Return a lower quality chain if a high quality chain cannot be constructed.</summary>
        ReturnLowerQualityContexts     = 0x00000080,
        /// <summary>Prohibits the CAPI engine from accessing the auto update URL for the third-party root list.</summary>
        DisableAuthRootAutoUpdate      = 0x00000100
    }

    /// <summary>
    /// KeysetLocation specifies where the key set of a certificate is stored.
    /// </summary>
    public enum KeysetLocation : int {
        /// <summary>Use the default location for the certificate.</summary>
        Default      = 0,
        /// <summary>The certificate should be stored and used with the CAPI LOCAL_MACHINE specification.</summary>
        LocalMachine = 0x00000020,
        /// <summary>The certificate should be stored and used with the CAPI CURRENT_USER specification.</summary>
        CurrentUser  = 0x00001000
    }

    /// <summary>
    /// CertificateStoreType specifies the type of CertificateStore that should be
    /// created or opened.
    /// </summary>
    public enum CertificateStoreType: int {
        /// <summary>Specifies a normal CAPI certificate store.</summary>
        SerializedStore = 1,
        /// <summary>Specifies a cryptographic message store.</summary>
        Pkcs7Message     = 2
    }
}
