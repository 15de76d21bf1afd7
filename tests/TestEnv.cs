using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using dorsalin.framework;
using dorsalin.util;
using Xunit;

// ComponentRegistry, the database lock and the log switches are process-wide, so the tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SecureIM.Tests
{
    /// <summary>
    /// The full mode as Program.Main starts it (ServiceManager), in this process, in one location
    /// (a temporary folder) with a config.xml of free ports: ComponentRegistry keeps the first
    /// location it is given, and the two-file database lives there. Tests share that database,
    /// so each uses names of its own. Its IM relays are off, so test servers can take their
    /// ports (passive inspection and the SOCKS4 daemon know a protocol by its relay's port); its
    /// mail relays point at 127.0.0.1, and its KD client finds no server.
    /// </summary>
    public static class TestEnv
    {
        public static readonly string Location = NewFolder("test");
        public static readonly int Http = FreePort(), MsnPort = FreePort(), YimPort = FreePort();

        static TestEnv()
        {
            // DNSHostUpdate writes a hosts file of the location, never the machine's own.
            File.WriteAllText(Path.Combine(Location, "config.xml"), "<config><http-server><port>" + Http + "</port></http-server>"
                + KDClientConfig() + "<proxyd-socks4><port>" + FreePort() + "</port></proxyd-socks4>"
                + "<kd-clientstore><poll-time>50</poll-time></kd-clientstore>"
                + "<proxy-msn><enabled>false</enabled><port>" + MsnPort + "</port></proxy-msn><proxy-aim><enabled>false</enabled></proxy-aim>"
                + "<proxy-yim><enabled>false</enabled><port>" + YimPort + "</port></proxy-yim>"
                + "<proxy-smtp><enabled>true</enabled><port>" + FreePort() + "</port><host>127.0.0.1</host></proxy-smtp>"
                + "<proxy-pop3><enabled>true</enabled><port>" + FreePort() + "</port><host>127.0.0.1</host></proxy-pop3>"
                + "<dns-hosts><file>" + Path.Combine(Location, "hosts") + "</file></dns-hosts></config>");
            new ServiceManager(Location, "").start();
        }

        public static void Init()
        {
        }

        /// <summary>
        /// The settings of a run's KD client, towards a port where no KD server listens, and the
        /// address its proxies hand out.
        /// </summary>
        public static string KDClientConfig()
        {
            int kd = FreePort();
            return "<kd-client><primary-host>127.0.0.1</primary-host><primary-port>" + kd + "</primary-port><secondary-host>127.0.0.1</secondary-host>"
                + "<secondary-port>" + kd + "</secondary-port><secure>false</secure><max-retry>1</max-retry>"
                + "<connection-retry-interval>100</connection-retry-interval></kd-client><local-ip-address>127.0.0.1</local-ip-address>";
        }

        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>One HTTP request to the program's web UI; the whole reply, headers included.</summary>
        public static string Web(int port, string request, string cookie, string form, string header = null)
        {
            using (TcpClient c = new TcpClient("127.0.0.1", port))
            {
                c.GetStream().ReadTimeout = 60000;
                string req = request + " HTTP/1.0\r\n" + (cookie == null ? "" : "Cookie: " + cookie + "\r\n") + (header == null ? "" : header + "\r\n")
                    + (form == null ? "" : "Content-Type: application/x-www-form-urlencoded\r\nContent-Length: " + form.Length + "\r\n")
                    + "\r\n" + form;
                byte[] b = Encoding.UTF8.GetBytes(req);
                c.GetStream().Write(b, 0, b.Length);
                return new StreamReader(c.GetStream(), Encoding.UTF8).ReadToEnd();
            }
        }

        /// <summary>The admin's session cookie.</summary>
        public static string Login(int http)
        {
            return Regex.Match(Web(http, "POST /logincmd", null, "userid=admin&password=admin"), "Set-Cookie: ([^;\r]*)").Groups[1].Value;
        }

        public static string NewFolder(string name)
        {
            string dir = Path.Combine(Path.GetTempPath(), "secureim-" + name + "-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    /// <summary>
    /// The built program started as a user starts it: mono SecureIM.exe location [mode], stopped by
    /// closing its input.
    /// </summary>
    public class ProgramRun : IDisposable
    {
        public readonly string Location;
        private Process m_process;
        private StringWriterSync m_output = new StringWriterSync();

        public static string ProgramPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SecureIM.exe"); }
        }

        /// <summary>
        /// Starts the program in a new location holding the given &lt;mode&gt;config.xml, and waits
        /// until it says it has started.
        /// </summary>
        public ProgramRun(string mode, string configXml)
        {
            Location = TestEnv.NewFolder("run");
            foreach (string f in new[] { "webui", "favicon.ico" })
                copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, f), Path.Combine(Location, f));
            // the run's hosts file (DNSHostUpdate) is in its location, not the machine's
            configXml = configXml ?? "<config></config>";
            if (!configXml.Contains("<dns-hosts>"))
                configXml = configXml.Insert(configXml.LastIndexOf("</"), "<dns-hosts><file>" + Path.Combine(Location, "hosts") + "</file></dns-hosts>");
            File.WriteAllText(Path.Combine(Location, mode + "config.xml"), configXml);

            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + ProgramPath + "\" \"" + Location + "\" " + mode);
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            m_process = Process.Start(psi);
            m_process.OutputDataReceived += (s, e) => { if (e.Data != null) m_output.WriteLine(e.Data); };
            m_process.ErrorDataReceived += (s, e) => { if (e.Data != null) m_output.WriteLine(e.Data); };
            m_process.BeginOutputReadLine();
            m_process.BeginErrorReadLine();
            if (!WaitFor("started", 60000))
                throw new Exception("program did not start:\n" + Output);
        }

        public string Output { get { return m_output.ToString(); } }

        public bool WaitFor(string text, int millis)
        {
            DateTime end = DateTime.Now.AddMilliseconds(millis);
            while (DateTime.Now < end)
            {
                if (Output.Contains(text))
                    return true;
                if (m_process.HasExited)
                    return Output.Contains(text);
                Thread.Sleep(100);
            }
            return false;
        }

        /// <summary>Closes the program's input, as a user ends it, and waits for it to exit.</summary>
        public bool Stop(int millis = 30000)
        {
            try { m_process.StandardInput.Close(); } catch (Exception) { }
            return m_process.WaitForExit(millis);
        }

        public void Dispose()
        {
            if (!Stop())
                try { m_process.Kill(); } catch (Exception) { }
        }

        private static void copy(string from, string to)
        {
            if (File.Exists(from))
                File.Copy(from, to, true);
            else if (Directory.Exists(from))
            {
                Directory.CreateDirectory(to);
                foreach (string f in Directory.GetFiles(from))
                    File.Copy(f, Path.Combine(to, Path.GetFileName(f)), true);
            }
        }

        private class StringWriterSync
        {
            private System.Text.StringBuilder m_buf = new System.Text.StringBuilder();
            public void WriteLine(string s) { lock (m_buf) m_buf.AppendLine(s); }
            public override string ToString() { lock (m_buf) return m_buf.ToString(); }
        }
    }
}
