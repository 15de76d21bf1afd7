// Stand-in for the Mentalis Security Library's certificate types, which the delegates in
// src/Org/Mentalis/Security/Ssl name: wrappers of the framework's X509 classes.
namespace Org.Mentalis.Security.Certificates {
	using System.Security.Cryptography.X509Certificates;

	public class Certificate {
		public Certificate(X509Certificate cert) {
			Cert = cert;
		}

		public X509Certificate Cert;
	}

	public class CertificateChain {
		public CertificateChain(X509Chain chain) {
			Chain = chain;
		}

		public X509Chain Chain;
	}

	/// <summary>Named by CertRequestEventHandler only.</summary>
	public class DistinguishedNameList {
	}
}
