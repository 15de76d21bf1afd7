// Stand-in for the Passport 1.4 sign-in service that src/agent/msn/MSNHttpsAuth.cs asks over HTTPS:
// the nexus (/rdr/pprdr.asp names the login server) and the login server (/login2.srf hands out a
// ticket). It is a sign-in service, so it is not rebuilt: it checks nothing and gives every
// request a fresh ticket. TLS runs on a throwaway self-signed certificate made with Debian's
// openssl at start.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace MsnStandIn
{
	public class PassportServer
	{
		private readonly IPAddress m_addr;
		private TcpListener m_listener;
		private X509Certificate2 m_cert;

		public PassportServer(IPAddress addr)
		{
			m_addr = addr;
		}

		public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

		/// <summary>Port 0 picks a free port.</summary>
		public PassportServer start(int port)
		{
			m_cert = makeCertificate(m_addr.ToString());
			m_listener = new TcpListener(m_addr, port);
			m_listener.Start();
			Thread t = new Thread(() => {
				try
				{
					while (true)
					{
						TcpClient c = m_listener.AcceptTcpClient();
						Thread h = new Thread(() => serve(c));
						h.IsBackground = true;
						h.Start();
					}
				}
				catch (Exception)
				{
					// listener stopped
				}
			});
			t.IsBackground = true;
			t.Start();
			return this;
		}

		public void stop()
		{
			m_listener.Stop();
		}

		private void serve(TcpClient c)
		{
			try
			{
				using (c)
				using (SslStream s = new SslStream(c.GetStream(), false))
				{
					s.AuthenticateAsServer(m_cert, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
					string request = readHeaders(s);
					string path = request.Split(' ').Length > 1 ? request.Split(' ')[1] : "";
					string response;
					if (path == "/rdr/pprdr.asp")
						response = "HTTP/1.1 200 OK\r\nPassportURLs: DARealm=Passport.Net,DALogin=" + m_addr + "/login2.srf,DAReg=" + m_addr + "/reg\r\n";
					else if (path == "/login2.srf")
						response = "HTTP/1.1 200 OK\r\nAuthentication-Info: Passport1.4 da-status=success,tname=MSPAuth,tname=MSPProf,tname=MSPSec,from-PP='t="
							+ Guid.NewGuid().ToString("N") + "&p=" + Guid.NewGuid().ToString("N") + "',ru=http://messenger.msn.com\r\n";
					else
						response = "HTTP/1.1 404 Not Found\r\n";
					byte[] b = Encoding.ASCII.GetBytes(response + "Content-Length: 0\r\nConnection: close\r\n\r\n");
					s.Write(b, 0, b.Length);
					s.Flush();
				}
			}
			catch (Exception)
			{
				// the client went away
			}
		}

		/// <summary>Reads the request head up to the empty line and returns its first line.</summary>
		private static string readHeaders(Stream s)
		{
			StringBuilder head = new StringBuilder();
			int c;
			while ((c = s.ReadByte()) != -1)
			{
				head.Append((char)c);
				if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
					break;
			}
			string h = head.ToString();
			int eol = h.IndexOf("\r\n");
			return eol < 0 ? h : h.Substring(0, eol);
		}

		private static X509Certificate2 makeCertificate(string cn)
		{
			string dir = Path.Combine(Path.GetTempPath(), "msn-standin-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				openssl(dir, "req -x509 -newkey rsa:2048 -nodes -subj /CN=" + cn + " -days 2 -keyout key.pem -out cert.pem");
				// PKCS#12 with the older algorithms that Mono reads.
				openssl(dir, "pkcs12 -export -in cert.pem -inkey key.pem -out cert.pfx -passout pass:standin"
					+ " -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
				return new X509Certificate2(File.ReadAllBytes(Path.Combine(dir, "cert.pfx")), "standin");
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		private static void openssl(string dir, string args)
		{
			ProcessStartInfo psi = new ProcessStartInfo("openssl", args);
			psi.WorkingDirectory = dir;
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			using (Process p = Process.Start(psi))
			{
				string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
				p.WaitForExit();
				if (p.ExitCode != 0)
					throw new Exception("openssl " + args + " failed: " + output);
			}
		}
	}
}
