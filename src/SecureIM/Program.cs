using System;
using System.Threading;
using dorsalin.framework;
using dorsalin.log;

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
			Category.PROXY_DEBUG = Environment.GetEnvironmentVariable("PROXY_DEBUG") != null;

			ServiceManager manager = new ServiceManager(args[0], mode);
			manager.start();
			Console.WriteLine("started" + (mode.Length > 0 ? " " + mode : ""));

			Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e) { e.Cancel = true; s_stop.Set(); };
			AppDomain.CurrentDomain.ProcessExit += delegate { s_stop.Set(); };
			Thread input = new Thread(delegate() { while (Console.In.ReadLine() != null) {} s_stop.Set(); });
			input.IsBackground = true;
			input.Start();

			s_stop.WaitOne();
			manager.stop();
			Console.WriteLine("stopped");
			return 0;
		}
	}
}
