// Stand-in for the Mentalis Security Library's SecureSocket (not served by any registry here):
// only the members that src/net/MentalisSecureSocket.cs calls. The TLS work is handed to the
// framework's System.Net.Security.SslStream. SSL 3.0 is no longer offered by the platform, so a
// request for SecureProtocol.Ssl3 (or Tls1) negotiates the TLS versions the platform offers.
namespace Org.Mentalis.Security.Ssl {
	using System;
	using System.IO;
	using System.Net.Security;
	using System.Net.Sockets;
	using System.Security.Authentication;
	using System.Security.Cryptography.X509Certificates;
	using Org.Mentalis.Security.Certificates;

	/// <summary>
	/// A client TLS connection over an already connected socket. The handshake runs in the
	/// constructor; when it fails, Connected is false.
	/// </summary>
	public class SecureSocket {
		private Socket m_socket;
		private SslStream m_stream;
		private SecurityOptions m_options;
		private bool m_connected;

		public SecureSocket(Socket socket, SecurityOptions options) {
			m_socket = socket;
			m_options = options;
			try {
				m_stream = new SslStream(new NetworkStream(socket, false), false, verify);
				m_stream.AuthenticateAsClient(options.CommonName == null ? "" : options.CommonName, null,
					SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
				m_connected = true;
			} catch (Exception) {
				m_connected = false;
			}
		}

		private bool verify(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) {
			if (m_options.VerificationType == CredentialVerification.None)
				return true;
			if (m_options.VerificationType == CredentialVerification.AutoWithoutCName)
				errors &= ~SslPolicyErrors.RemoteCertificateNameMismatch;
			VerifyEventArgs e = new VerifyEventArgs(errors == SslPolicyErrors.None);
			if (m_options.Verifier != null)
				m_options.Verifier(this, new Certificate(certificate), new CertificateChain(chain), e);
			return e.Valid;
		}

		public bool Connected {
			get { return m_connected && m_socket.Connected; }
		}

		public bool Blocking {
			get { return m_socket.Blocking; }
			set { m_socket.Blocking = value; }
		}

		public int Send(byte[] buffer, int offset, int size, SocketFlags flags) {
			m_stream.Write(buffer, offset, size);
			m_stream.Flush();
			return size;
		}

		public int Receive(byte[] buffer, int offset, int size, SocketFlags flags) {
			try {
				int n = m_stream.Read(buffer, offset, size);
				// The end of the stream: the peer has closed, so the socket no longer counts as
				// connected (callers poll Connected to see the end).
				if (n == 0 && size > 0)
					m_connected = false;
				return n;
			} catch (IOException) {
				m_connected = false;
				return 0;
			}
		}

		public void Shutdown(SocketShutdown how) {
			if (m_connected)
				m_stream.Close();
			m_connected = false;
			m_socket.Shutdown(how);
		}

		public void Close() {
			m_connected = false;
			if (m_stream != null)
				m_stream.Close();
			m_socket.Close();
		}
	}
}
