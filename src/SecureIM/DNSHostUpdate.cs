using System;
using System.Collections;
using System.IO;
using dorsalin.framework;
using dorsalin.log;

namespace SecureIM
{
	/// <summary>
	/// Makes the FTP, POP3 and SMTP server names resolve to this proxy for the clients of this
	/// machine: one line "proxy-address hostname" per relay in the hosts file, marked so that
	/// cleanup removes only that line. The relays themselves connect to the server address
	/// resolved before the line is added. The hosts file is the setting dns-hosts/file; empty
	/// means the system's own.
	/// </summary>
	public class DNSHostUpdate
	{
		private const string MARK = "# SecureIM ";

		public static void initFTPServer(string hostname) { init("ftp", hostname); }
		public static void initPOP3Server(string hostname) { init("pop3", hostname); }
		public static void initSMTPServer(string hostname) { init("smtp", hostname); }
		public static void cleanupFTPServer() { cleanup("ftp"); }
		public static void cleanupPOP3Server() { cleanup("pop3"); }
		public static void cleanupSMTPServer() { cleanup("smtp"); }

		private static string getHostsFile()
		{
			string file = GlobalConfig.getConfiguration("").getChild("dns-hosts").getChild("file").getValue("").getString();
			if (file.Length > 0)
				return file;
			if (Environment.OSVersion.Platform == PlatformID.Unix)
				return "/etc/hosts";
			return Environment.SystemDirectory + "\\drivers\\etc\\hosts";
		}

		private static void init(string service, string hostname)
		{
			update(service, ComponentRegistry.getProxyIPAddress() + "\t" + hostname + "\t" + MARK + service);
		}

		private static void cleanup(string service)
		{
			update(service, null);
		}

		/// <summary>
		/// Drops the line marked for service and appends add, if not null.
		/// </summary>
		private static void update(string service, string add)
		{
			string file = getHostsFile();
			try
			{
				ArrayList lines = new ArrayList();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
						if (!line.EndsWith(MARK + service))
							lines.Add(line);
				if (add != null)
					lines.Add(add);
				File.WriteAllLines(file, (string[])lines.ToArray(typeof(string)));
			}
			catch (Exception e)
			{
				LogCapability.log("DNSHostUpdate").warn("could not update " + file + ": " + e.Message);
			}
		}
	}
}
