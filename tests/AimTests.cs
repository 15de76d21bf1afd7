using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using AimStub;
using Xunit;

namespace SecureIM.Tests
{
    /// <summary>
    /// AIM through the program's AIM proxy, against the AIM stand-in (stubs/aim) on [::1] at the
    /// proxy's own port: the program listens on 0.0.0.0 at that port and relays to host ::1.
    /// </summary>
    public class AimTests
    {
        [Fact]
        public void ChatBetweenTwoClientsIsRelayedBothWaysAndArchived()
        {
            int port = TestEnv.FreePort(), http = TestEnv.FreePort();
            string id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string alice = "alice" + id, bob = "bob" + id;
            AimServer aim = new AimServer(new IPEndPoint(IPAddress.IPv6Loopback, port), null);
            aim.Start();
            try
            {
                using (ProgramRun run = new ProgramRun("", config("aim", port, http)))
                {
                    using (AimClient a = AimClient.SignOn("127.0.0.1:" + port, alice, bob))
                    using (AimClient b = AimClient.SignOn("127.0.0.1:" + port, bob, alice))
                    {
                        // each sees the other arrive through the proxy
                        Assert.Equal(bob, a.Arrival());
                        Assert.Equal(alice, b.Arrival());

                        // the first message of a conversation may come with the archive notice before it
                        a.Send(bob, "hello bob, " + id);
                        string got = b.Receive();
                        Assert.StartsWith(alice + ": ", got);
                        Assert.EndsWith("hello bob, " + id, got);
                        b.Send(alice, "hi alice, " + id);
                        got = a.Receive();
                        Assert.StartsWith(bob + ": ", got);
                        Assert.EndsWith("hi alice, " + id, got);
                    }

                    // the admin finds the chat in the archive and both messages in its conversation
                    string convs = conversations(http, TestEnv.Login(http), alice);
                    Assert.Contains("hello bob, " + id, convs);
                    Assert.Contains("hi alice, " + id, convs);
                }
            }
            finally
            {
                aim.Stop();
            }
        }

        /// <summary>Every conversation of the archive that the account took part in, as one page.</summary>
        internal static string conversations(int http, string cookie, string account)
        {
            string archive = TestEnv.Web(http, "GET /?tpl=archive", cookie, null);
            return string.Concat(Regex.Matches(archive, "<tr>.*?</tr>").Cast<Match>().Where(m => m.Value.Contains(account))
                .Select(m => TestEnv.Web(http, "GET " + Regex.Match(m.Value, "/\\?tpl=conversation&id=\\d+").Value, cookie, null)));
        }

        /// <summary>The full mode's configuration with one IM proxy (aim, msn or yim) relaying to ::1 at its port.</summary>
        internal static string config(string proxy, int port, int httpPort)
        {
            return "<config>"
                + "<http-server><port>" + httpPort + "</port></http-server>"
                + "<proxyd-socks4><port>" + TestEnv.FreePort() + "</port><enabled>false</enabled></proxyd-socks4>"
                + TestEnv.KDClientConfig()
                + string.Concat(new[] { "aim", "msn", "yim" }.Select(p => "<proxy-" + p + ">"
                    + (p == proxy ? "<port>" + port + "</port><host>::1</host>" : "<enabled>false</enabled>") + "</proxy-" + p + ">"))
                + "</config>";
        }

        /// <summary>
        /// A minimal AIM client: MD5 sign-on at the authorization server, then the BOS session named
        /// in its reply, with a buddy list; sends and receives channel-1 messages.
        /// </summary>
        private class AimClient : IDisposable
        {
            private FlapStream m_bos;
            private BlockingCollection<Flap> m_in = new BlockingCollection<Flap>();

            public static AimClient SignOn(string server, string sn, params string[] buddies)
            {
                FlapStream login = connect(server);
                login.Write(1, Oscar.U32(1));
                login.WriteSnac(0x17, 0x06, Oscar.Tlv(1, Oscar.Ascii(sn)));
                byte[] key = next(login, 0x17, 0x07).Body;
                byte[] hash = MD5.Create().ComputeHash(Oscar.Cat(Oscar.Slice(key, 2, key.Length - 2), Oscar.Ascii("password")));
                login.WriteSnac(0x17, 0x02, Oscar.Cat(Oscar.Tlv(1, Oscar.Ascii(sn)), Oscar.Tlv(0x25, hash)));
                byte[] reply = next(login, 0x17, 0x03).Body;
                login.Close();
                var tlvs = Oscar.Tlvs(reply, 0, reply.Length);
                Assert.Equal(sn, Oscar.Ascii(Oscar.Find(tlvs, 1)));

                string bos = Oscar.Ascii(Oscar.Find(tlvs, 5));
                Assert.StartsWith("127.0.0.1:", bos); // the proxy's own address, as configured
                AimClient c = new AimClient();
                c.m_bos = connect(bos);
                c.m_bos.Write(1, Oscar.Cat(Oscar.U32(1), Oscar.Tlv(6, Oscar.Find(tlvs, 6))));
                Thread t = new Thread(delegate() { try { Flap f; while ((f = c.m_bos.Read()) != null) c.m_in.Add(f); } catch (Exception) { } });
                t.IsBackground = true;
                t.Start();
                c.next(1, 3);
                c.m_bos.WriteSnac(3, 4, Oscar.Cat(buddies.Select(Oscar.Str8).ToArray()));
                c.m_bos.WriteSnac(1, 2, new byte[0]);
                return c;
            }

            public void Send(string to, string text)
            {
                m_bos.WriteSnac(4, 6, Oscar.Cat(new byte[8], Oscar.U16(1), Oscar.Str8(to),
                    Oscar.Tlv(2, Oscar.MessageData(text)), Oscar.Tlv(3, new byte[0])));
            }

            /// <summary>The next incoming message (4,7) as "sender: text".</summary>
            public string Receive()
            {
                byte[] b = next(4, 7).Body;
                int p = 10;
                string from = Oscar.Ascii(Oscar.Slice(b, p + 1, b[p]));
                p += 1 + b[p] + 2;
                int n = Oscar.U16(b, p);
                for (p += 2; n > 0; n--)
                    p += 4 + Oscar.U16(b, p + 2);
                return from + ": " + Oscar.MessageText(Oscar.Find(Oscar.Tlvs(b, p, b.Length), 2));
            }

            /// <summary>The screen name of the next buddy arrival (3,0xB).</summary>
            public string Arrival()
            {
                byte[] b = next(3, 0x0B).Body;
                return Oscar.Ascii(Oscar.Slice(b, 1, b[0]));
            }

            public void Dispose()
            {
                m_bos.Close();
            }

            private Flap next(int family, int subtype)
            {
                Flap f;
                while (m_in.TryTake(out f, 20000))
                    if (f.Channel == 2 && f.Family == family && f.Subtype == subtype)
                        return f;
                throw new TimeoutException("no SNAC " + family + "," + subtype);
            }

            private static Flap next(FlapStream s, int family, int subtype)
            {
                Flap f;
                while ((f = s.Read()) != null)
                    if (f.Channel == 2 && f.Family == family && f.Subtype == subtype)
                        return f;
                throw new Exception("closed before SNAC " + family + "," + subtype);
            }

            /// <summary>Connects to "host:port" and reads the server's channel-1 hello.</summary>
            private static FlapStream connect(string hostport)
            {
                int i = hostport.LastIndexOf(':');
                IPAddress addr = IPAddress.Parse(hostport.Substring(0, i));
                Socket s = new Socket(addr.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
                s.Connect(addr, int.Parse(hostport.Substring(i + 1)));
                FlapStream f = new FlapStream(s);
                Assert.Equal(1, f.Read().Channel);
                return f;
            }
        }
    }
}
