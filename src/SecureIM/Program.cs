using System;
using System.Threading;
using dorsalin.framework;
using dorsalin.log;
using Mono.Unix;
using Mono.Unix.Native;

namespace SecureIM
{
	/// <summary>
	/// The program's start: SecureIM.exe location [mode]. The mode is "" (full), "mailaegis",
	/// "kdsrv" or a comma list of them. Runs until the end of its input or a termination signal.
	/// </summary>
	public class Program
	{
		private static ManualResetEvent s_stop = new ManualResetEvent(false);

		public static int Main(string[] args)
		{
			if (args.Length < 1)
			{
				Console.Error.WriteLine("usage: SecureIM.exe <location> [mode]");
				return 2;
			}
			string mode = args.Length > 1 ? args[1] : "";

			Category.PREFIX = "SecureIM-";
			Category.CONSOLE_OUTPUT = true;
			Category.PROXY_DEBUG = false;

			ServiceManager manager = new ServiceManager(args[0], mode);
			manager.start();
			Console.WriteLine("started" + (mode.Length > 0 ? " " + mode : ""));

			UnixSignal[] signals = { new UnixSignal(Signum.SIGTERM), new UnixSignal(Signum.SIGINT) };
			background(delegate() { UnixSignal.WaitAny(signals); s_stop.Set(); });
			background(delegate() { while (Console.In.ReadLine() != null) {} s_stop.Set(); });

			s_stop.WaitOne();
			manager.stop();
			Console.WriteLine("stopped");
			// A listener thread that still waits for a redirected client would keep the process.
			Environment.Exit(0);
			return 0;
		}

		private static void background(ThreadStart run)
		{
			Thread t = new Thread(run);
			t.IsBackground = true;
			t.Start();
		}
	}
}
