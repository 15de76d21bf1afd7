using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;

using Org.Mentalis.Security.Certificates;

namespace Org.Mentalis.Security {
/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct SslPolicyParameters {
    /// <summary>Sets the size of the SslPolicyParameters structure.</summary>
    public int    cbSize;
    /// <summary>Indicates the authentication type.</summary>
    public int    dwAuthType;
    /// <summary>Indicates policy checks to be applied to the SSL authentication check.</summary>
    public int    fdwChecks;
    /// <summary>Indicates the name of the server to which we want to connect.</summary>
    public IntPtr pwszServerName;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct ChainPolicyParameters {
    /// <summary>Sets the size of the ChainPolicyParameters structure.</summary>
    public int    cbSize;
    /// <summary>Indicates policy checks to be applied to the SSL authentication check.</summary>
    public int    dwFlags;
    /// <summary>Optional parameters of type SslPolicyParameters.</summary>
    public IntPtr pvExtraPolicyPara;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
internal struct PUBLIC_KEY_BLOB {
    /// <summary>Public key type.</summary>
    public byte  bType;
    /// <summary>Public key version.</summary>
    public byte  bVersion;
    /// <summary>Reserved area.</summary>
    public short reserved;
    /// <summary>Public key algorithm.</summary>
    public int   aiKeyAlg;
    /// <summary>RSA1 or RSA2 magic.</summary>
    public int   magic;
    /// <summary>Bitlength of the public key.</summary>
    public int   bitlen;
    /// <summary>Public exponent of public key.</summary>
    public int   pubexp;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct RelativeDistinguishedName {
    /// <summary>Amount of RdnAttributes.</summary>
    public int    cRDNAttr;
    /// <summary>Indicates a pointer to the RdnAttributes.</summary>
    public IntPtr rgRDNAttr;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
internal struct CRYPT_KEY_PROV_INFO {
    /// <summary>Container name.</summary>
    [MarshalAs(UnmanagedType.LPWStr)] public string pwszContainerName;
    /// <summary>Cryptoprovider.</summary>
    [MarshalAs(UnmanagedType.LPWStr)] public string pwszProvName;
    /// <summary>Provider type.</summary>
    public int    dwProvType;
    /// <summary>Provider flags.</summary>
    public int    dwFlags;
    /// <summary>Amount of CRYPT_KEY_PROV_PARAM structures.</summary>
    public int    cProvParam;
    /// <summary>Pointer to CRYPT_KEY_PROV_PARAM structures (always null).</summary>
    public IntPtr rgProvParam;
    /// <summary>Exchange type of the key.</summary>
    public int    dwKeySpec;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct PROV_ENUMALGS_EX {
    /// <summary>Algorithm identifier.</summary>
    public int    aiAlgid;
    /// <summary>Default key length in bits.</summary>
    public int    dwDefaultLen;
    /// <summary>Smallest possible key length in bits.</summary>
    public int    dwMinLen;
    /// <summary>Biggest possible key length in bits.</summary>
    public int    dwMaxLen;
    /// <summary>Protocols to which this algorithm applies.</summary>
    public int    dwProtocols;
    /// <summary>Length of short name.</summary>
    public int    dwNameLen;
    /// <summary>Short name for the algorithm.</summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=20)] public string szName;
    /// <summary>Length of long name.</summary>
    public int    dwLongNameLen;
    /// <summary>Long name for the algorithm.</summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst=40)] public string szLongName;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct CERT_EXTENSION {
    /// <summary>Identifier for certificate extension.</summary>
    public IntPtr pszObjId;
    /// <summary>Indicates whether a certificate extension is 'critical'.</summary>
    public int    fCritical;
    /// <summary>Length of certificate extension data.</summary>
    public int    ValuecbData;
    /// <summary>Pointer to the certificate extension data.</summary>
    public IntPtr ValuepbData;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct RdnAttribute {
    /// <summary>Identifier for RDN attribute.</summary>
    public IntPtr pszObjId;
    /// <summary>Specifies the type of encoding used in the RDN attribute.</summary>
    public int    dwValueType;
    /// <summary>Amount of data in the RDN attribute.</summary>
    public int    cbData;
    /// <summary>Pointer to the RDN attribute data buffer.</summary>
    public IntPtr pbData;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct ChainParameters {
    /// <summary>Length of the ChainParameters structure.</summary>
    public int cbSize;
    /// <summary>Type of certificate chain used.</summary>
    public int RequestedUsagedwType;
    /// <summary>Amount of OIDs used in the certificate chain.</summary>
    public int RequestedUsagecUsageIdentifier;
    /// <summary>Pointer to OID chains.</summary>
    public IntPtr RequestedUsagergpszUsageIdentifier;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct CertificateNameInfo {
    /// <summary>Number of RelativeDistinguishedName structures.</summary>
    public int    cRDN;
    /// <summary>Pointer to RelativeDistinguishedName structures.</summary>
    public IntPtr rgRDN;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct DataBlob {
    /// <summary>Specifies the number of bytes in the buffer at pbData.</summary>
    public int    cbData;
    /// <summary>Pointer to a buffer that contains a block of data to be encrypted.</summary>
    public IntPtr pbData;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct CertificateExtension {
    /// <summary>Identifier for certificate extension.</summary>
    public IntPtr pszObjId;
    /// <summary>Indicates whether a certificate extension is 'critical'.</summary>
    public int    fCritical;
    /// <summary>Length of certificate extension data.</summary>
    public int    cbData;
    /// <summary>Pointer to the certificate extension data.</summary>
    public IntPtr pbData;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct CertificateNameValue {
    /// <summary>Specifies the type of encoding of the buffer at pbData.</summary>
    public int    dwValueType;
    /// <summary>Number of bytes in the buffer at pbData.</summary>
    public int    cbData;
    /// <summary>Pointer to a buffer that contains a block of data.</summary>
    public IntPtr pbData;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct TrustListUsage {
    /// <summary>Amount of OIDs used.</summary>
    public int    cUsageIdentifier;
    /// <summary>Pointer to OIDs.</summary>
    public IntPtr rgpszUsageIdentifier;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct ChainPolicyStatus {
    /// <summary>Size of the structure.</summary>
    public int cbSize;
    /// <summary>Error identifier for the chain.</summary>
    public int dwError;
    /// <summary>Index of the certificate chain that is not compliant with the policy, or -1 if no error occured.</summary>
    public int lChainIndex;
    /// <summary>Index of the element in the certificate chain that is not compliant, -1 if no error occured.</summary>
    public int lElementIndex;
    /// <summary>Reserved area.</summary>
    public IntPtr pvExtraPolicyStatus;
}

/// <summary>
/// Contains native WIN32 API function declarations and structures.
/// </summary>
internal struct CertificateContext {
    /// <summary>Specifies the certificate encoding type.</summary>
    public int    dwCertEncodingType;
    /// <summary>Specifies the encoded bytes.</summary>
    public IntPtr pbCertEncoded;
    /// <summary>Specifies the length of the encoded bytes.</summary>
    public int    cbCertEncoded;
    /// <summary>Specifies a pointer to an CertificateInfo structure that contains information about the encoded certificate.</summary>
    public IntPtr pCertInfo;
    /// <summary>Specifies a CertificateStore handle of the store that the certificate context is in.</summary>
    public IntPtr hCertStore;
}
}
