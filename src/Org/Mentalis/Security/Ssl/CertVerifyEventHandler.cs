namespace Org.Mentalis.Security.Ssl {
	using Org.Mentalis.Security.Certificates;

	/// <summary>
	/// Represents the method that will handle the <see cref="SecureSocket.CertVerify"/> event 
	/// of a <see cref="SecureSocket"/> class.
	/// </summary>
	/// <param name="socket">The <see cref="SecureSocket"/> that received the verification request. </param>
	/// <param name="remote">The <see cref="Certificate"/> send by the remote party. </param>
	/// <param name="chain">The <see cref="CertificateChain"/> of the certificate that was received. </param>
	/// <param name="e">The <see cref="VerifyEventArgs"/> holding the result of the verification. </param>
	public delegate void CertVerifyEventHandler(SecureSocket socket, Certificate remote, CertificateChain chain, VerifyEventArgs e);
}
