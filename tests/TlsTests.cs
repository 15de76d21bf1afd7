using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using dorsalin.db;
using dorsalin.framework;
using dorsalin.log;
using dorsalin.net;
using dorsalin.util;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>
    /// The TLS client (Helper.newSecureSocket over MentalisSecureSocket) against Debian's
    /// `openssl s_server -rev`, which sends each line it gets back reversed.
    /// </summary>
    public class TlsTests
    {
        public TlsTests()
        {
            // MentalisSecureSocket asks the upstream proxy settings first (TestEnv registers them).
            TestEnv.Init();
        }

        /// <summary>Runs openssl in dir and returns what it printed.</summary>
        public static string Openssl(string dir, string args)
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
                Assert.True(p.ExitCode == 0, "openssl " + args + ":\n" + output);
                return output;
            }
        }

        [Fact]
        public void SecureSocketHandshakesExchangesDataAndCloses()
        {
            string dir = TestEnv.NewFolder("tls");
            Openssl(dir, "req -x509 -newkey rsa:2048 -nodes -subj /CN=127.0.0.1 -days 1 -keyout key.pem -out cert.pem");
            int port = TestEnv.FreePort();
            ProcessStartInfo psi = new ProcessStartInfo("openssl",
                "s_server -accept 127.0.0.1:" + port + " -cert cert.pem -key key.pem -rev");
            psi.WorkingDirectory = dir;
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.RedirectStandardInput = true;
            using (Process server = Process.Start(psi))
            {
                try
                {
                    string line;
                    while ((line = server.StandardOutput.ReadLine()) != null && line != "ACCEPT") { }
                    Assert.Equal("ACCEPT", line);

                    SecureSocket s = Helper.newSecureSocket("127.0.0.1", port, new LogCapability());
                    Assert.NotNull(s);
                    Assert.True(s.isConnected());

                    byte[] hello = Encoding.ASCII.GetBytes("hello tls\n");
                    s.write(hello, 0, hello.Length);
                    string back = "";
                    byte[] buf = new byte[256];
                    while (!back.EndsWith("\n"))
                    {
                        int n = s.read(buf, 0, buf.Length);
                        Assert.True(n > 0, "connection ended after \"" + back + "\"");
                        back += Encoding.ASCII.GetString(buf, 0, n);
                    }
                    Assert.Equal("slt olleh\n", back);

                    s.close();
                    Assert.False(s.isConnected());

                    // The server going away ends a read with 0 and the socket reports it.
                    s = Helper.newSecureSocket("127.0.0.1", port, new LogCapability());
                    Assert.True(s.isConnected());
                    server.Kill();
                    Assert.Equal(0, s.read(buf, 0, buf.Length));
                    Assert.False(s.isConnected());
                    s.close();
                }
                finally
                {
                    if (!server.HasExited)
                        server.Kill();
                }
            }
        }

        [Fact]
        public void NoTlsServerGivesNull()
        {
            // Nothing listens on the port.
            Assert.Null(Helper.newSecureSocket("127.0.0.1", TestEnv.FreePort(), new LogCapability()));

            // A server that accepts and hangs up without a TLS handshake.
            TcpListener plain = new TcpListener(IPAddress.Loopback, 0);
            plain.Start();
            Thread t = new Thread(() => { try { plain.AcceptSocket().Close(); } catch (Exception) { } });
            t.Start();
            try
            {
                Assert.Null(Helper.newSecureSocket("127.0.0.1", ((IPEndPoint)plain.LocalEndpoint).Port, new LogCapability()));
            }
            finally
            {
                plain.Stop();
                t.Join();
            }
        }
    }
}
