namespace Org.Mentalis.Security.Ssl {
	/// <summary>
	/// Specifies how the certificate credentials of a connection peer are verified.
	/// </summary>
	/// <remarks>
	/// <para>
	/// When we refer to the "connection peer's certificate credentials", we be talking about one of the following:
	/// </para>
	/// <list type="bullet">
	/// <item>The client's request for the server's name should exactly match the domain name specified in the certificate. </item>
	/// <item>The client must check whether the server's certificate chain is successfully verified. </item>
	/// <item>The client must check whether the server's certificate has been expired or has not yet become active. </item>
	/// <item>The server must verify that the client's certificate was signed by a specific certificate authority. </item>
	/// </list> 
	/// <para>
	/// Note: due to technical restrictions, the CN= part of the certificate's fully qualified name may not exceed 
	/// 63 characters.
	/// </para>
	/// </remarks>
	public enum CredentialVerification {
		/// <summary>
		/// Specifies that credential verification is done through events or explicitly by calling <see cref="SecureSocket.Verify"/>.
		/// </summary>
		Manual = 0,
		/// <summary>
		/// Specifies that the certificate received from the credential peer will automatically be verified, including the CN name in the certificate.
		/// </summary>
		Auto = 1,
		/// <summary>
		/// Specifies that the certificate received from the credential peer will automatically be verified, excludng the CN name in the certificate.
		/// </summary>
		AutoWithoutCName = 2,
		/// <summary>
		/// Specifies that the certificate received from the credential peer will not be verified at all.
		/// </summary>
		None = 3
    }
}
