using System;
using System.Net;
using System.Net.Sockets;
using Org.Mentalis.Security.Ssl;
using Org.Mentalis.Security.Cryptography;
using Org.Mentalis.Security.Certificates;
using dorsalin.log;
using dorsalin.util;
using dorsalin.proxy;

namespace dorsalin.net
{
	/**
	 * wrapper for SecureSocket
	 */
	public class MentalisSecureSocket : LookupCapability, SecureSocket
	{
		private const string SERVER_PUBLIC_KEY = "3081870281810091CDA63E42E5147BE7E0F205A8FA1F1F8567BB7CF2D6AAA5B59490209C8AEF1E3CB7077BC9DFA24DC2C5B03B4EE56FFECBFF3761849F35DD283C1FBD45FC41EE69BA0FB0397B4353E0186CCD2914F847ABAACCD153AD731A72AF80A95E84CF27108CFB6906E1F6C513453BC7E4CC3D84C971D1BBE1907C173B80EE9042284FE1020111";

		private Org.Mentalis.Security.Ssl.SecureSocket secureSocket;
		private string desc;

		private MentalisSecureSocket(Org.Mentalis.Security.Ssl.SecureSocket sock, string desc)
		{
			this.secureSocket = sock;
			this.desc = desc;
		}

		public static SecureSocket inst(string host, IPEndPoint ipe)
		{
			Org.Mentalis.Security.Ssl.SecureSocket ret = null;

			Socket socket = null;
			SecurityOptions secOptions = new SecurityOptions(
				SecureProtocol.Ssl3,
				null,
				ConnectionEnd.Client,
				(host != null && host.Length > 0) ? CredentialVerification.Auto : CredentialVerification.AutoWithoutCName,
				new CertVerifyEventHandler(OnVerify),
				host,
				SecurityFlags.Default,
				SslAlgorithms.ALL,
				null);

			if (cUpstreamProxy().isEnabled())
			{
				Connection conn = cUpstreamProxy().connect(ipe.Address, ipe.Port);
				if (conn != null)
				{
					socket = conn.socket;
				}
			}
			else
			{
				socket = Helper.newSocket(ipe.Address, ipe.Port, null, true);
			}

			if (socket == null)
			{
				return null;
			}
			ret = new Org.Mentalis.Security.Ssl.SecureSocket(socket, secOptions);
            
			if (ret.Connected)
            {	
                ret.Blocking = true;

				string desc = ipe.Address.ToString() + ":" + ipe.Port;
				return new MentalisSecureSocket(ret, desc);
			}

			try
			{
				ret.Close();
			}
			catch (System.Exception)
			{
			}

			return null;
		}

		public override string ToString()
		{
			return desc;
		}

		public void close()
		{
			try
			{
				secureSocket.Shutdown(SocketShutdown.Both);
			}
			catch (System.Exception)
			{
			}

			try
			{
				secureSocket.Close();
			}
			catch (System.Exception)
			{
			}
		}

		public bool isConnected()
		{
			return secureSocket.Connected;
		}

		public int read(byte[] buffer, int offset, int length)
		{	
            return secureSocket.Receive(buffer, offset, buffer.Length - offset, SocketFlags.None);
		}

		public void write(byte[] buffer, int offset, int length)
		{
			secureSocket.Send(buffer, offset, length, SocketFlags.None);
		}

		public static void OnVerify(Org.Mentalis.Security.Ssl.SecureSocket socket, Certificate remote, CertificateChain chain, VerifyEventArgs e)
		{
			// accept all
			e.Valid=true;
		}
	}
}
