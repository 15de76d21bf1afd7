// Runs the MSN stand-in by hand (see MsnServer.cs and PassportServer.cs for what it stands in for),
// or the agent example against a running one.
using System;
using System.Net;

namespace MsnStandIn
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			if (args.Length >= 6 && args[0] == "example")
				return MsnExample.run(args[1], int.Parse(args[2]), int.Parse(args[3]), args[4], args[5]);
			if (args.Length < 3)
			{
				Console.Error.WriteLine("usage: MsnStandIn.exe [<address>:]<port> <passport-port> <account>...   (e.g. [::1]:1863; 127.0.0.1 without an address; 0 picks a free port)");
				Console.Error.WriteLine("       MsnStandIn.exe example <host> <port> <passport-port> <from-account> <to-account>");
				return 2;
			}
			string[] accounts = new string[args.Length - 2];
			Array.Copy(args, 2, accounts, 0, accounts.Length);
			int p = args[0].LastIndexOf(':');
			IPAddress addr = p < 0 ? IPAddress.Loopback : IPAddress.Parse(args[0].Substring(0, p).Trim('[', ']'));
			PassportServer passport = new PassportServer(IPAddress.Loopback).start(int.Parse(args[1]));
			MsnServer msn = new MsnServer(addr, accounts);
			msn.Trace = Console.Out;
			msn.start(int.Parse(args[0].Substring(p + 1)));
			Console.WriteLine("dispatch server " + new IPEndPoint(addr, msn.Port) + ", notification server " + new IPEndPoint(addr, msn.NsPort) + ", switchboard " + new IPEndPoint(addr, msn.SbPort)
				+ ", passport https://127.0.0.1:" + passport.Port + ", accounts " + string.Join(" ", accounts));
			Console.WriteLine("started; end the input (Ctrl-D) to stop");
			while (Console.In.ReadLine() != null) { }
			msn.stop();
			passport.stop();
			return 0;
		}
	}
}
