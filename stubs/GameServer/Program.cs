// Stand-in for the game's server: the command line, `dotnet run --project stubs/GameServer -- [port] [dataFolder]`.
using System;
using System.IO;
using System.Threading;

namespace GameServer
{
	/// <summary>Runs the game-server stand-in from the command line until Enter or Ctrl+C.</summary>
	public static class Program
	{
		/// <summary>Starts the server on [port] (0 or none: a free port) serving [dataFolder] (default: data/ beside the project).</summary>
		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 0;
			string dataFolder = args.Length > 1 ? args[1] : DefaultDataFolder();
			using (Server server = new Server(dataFolder))
			{
				server.Start(port);
				Console.WriteLine(server.Url);
				Console.WriteLine("Serving " + Path.GetFullPath(dataFolder) + ". Press Enter or Ctrl+C to stop.");
				ManualResetEventSlim stop = new ManualResetEventSlim();
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
				// Enter stops it; a closed input (run in the background) leaves only Ctrl+C.
				new Thread(() => { if (Console.ReadLine() != null) { stop.Set(); } }) { IsBackground = true }.Start();
				stop.Wait();
			}
			return 0;
		}

		/// <summary>The data folder beside GameServer.csproj, found by walking up from the program's folder, else from the current folder.</summary>
		public static string DefaultDataFolder()
		{
			foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
			{
				for (DirectoryInfo folder = new DirectoryInfo(start); folder != null; folder = folder.Parent)
				{
					if (File.Exists(Path.Combine(folder.FullName, "GameServer.csproj")))
					{
						return Path.Combine(folder.FullName, "data");
					}
				}
			}
			return Path.Combine(Directory.GetCurrentDirectory(), "data");
		}
	}
}
