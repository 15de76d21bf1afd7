// Stand-in for the Mentalis Security Library's SecurityOptions: the nine-argument constructor
// that src/net/MentalisSecureSocket.cs calls, and the settings the stand-in SecureSocket reads.
namespace Org.Mentalis.Security.Ssl {
	using Org.Mentalis.Security.Certificates;

	public class SecurityOptions {
		public SecurityOptions(SecureProtocol protocol, Certificate cert, ConnectionEnd entity,
			CredentialVerification verifyType, CertVerifyEventHandler verifier, string commonName,
			SecurityFlags flags, SslAlgorithms allowed, CertRequestEventHandler requestHandler) {
			Protocol = protocol;
			Entity = entity;
			VerificationType = verifyType;
			Verifier = verifier;
			CommonName = commonName;
		}

		public SecureProtocol Protocol;
		public ConnectionEnd Entity;
		public CredentialVerification VerificationType;
		public CertVerifyEventHandler Verifier;
		public string CommonName;
	}

	/// <summary>
	/// The verdict of a certificate check; Valid starts as the platform's own verdict and the
	/// caller's handler may change it.
	/// </summary>
	public class VerifyEventArgs {
		public VerifyEventArgs(bool valid) {
			Valid = valid;
		}

		public bool Valid;
	}

	/// <summary>Named by CertRequestEventHandler only; client certificates are not requested.</summary>
	public class RequestEventArgs {
	}
}
