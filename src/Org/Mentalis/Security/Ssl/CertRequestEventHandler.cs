namespace Org.Mentalis.Security.Ssl {
    using Org.Mentalis.Security.Certificates;

	/// <summary>
	/// Represents the method that will handle the <see cref="SecureSocket.CertRequest"/> event 
	/// of a <see cref="SecureSocket"/> class.
	/// </summary>
	/// <param name="socket">The <see cref="SecureSocket"/> that received a certificate request. </param>
	/// <param name="acceptable">A <see cref="DistinguishedNameList"/> that holds a list of CAs that the client 
	/// can use to respond to the server's request for a certificate. </param>
	/// <param name="e">The <see cref="RequestEventArgs"/> holding the result of the operation.</param>
	public delegate void CertRequestEventHandler(SecureSocket socket, DistinguishedNameList acceptable, RequestEventArgs e);
}
