// The start of the game on this machine: `dotnet run --project player [-- options]`. See Phone.cs.
using System;
using System.IO;

namespace Player
{
	public static class Program
	{
		const string Usage = "options: --data DIR (the phone's storage; default: a kept folder, made from player/phone the first time), "
			+ "--new (an empty storage: a first run), --server-data DIR (default stubs/GameServer/data), --commands FILE (else the console), "
			+ "--scene NAME[,NAME...] (boot that scene instead of the first, e.g. DebugTitle; the names after it are loaded over it, e.g. DebugTitle,DebugWindow)";

		/// <summary>
		/// Parses the options, picks the phone's storage, then boots a Phone and feeds it command
		/// lines until the input ends or a command asks to quit; returns 2 on an unknown option and
		/// 0 otherwise.
		/// </summary>
		public static int Main(string[] args)
		{
			var root = Root();
			string storage = null, serverData = Path.Combine(root, "stubs", "GameServer", "data"), commands = null, scene = null;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--data": storage = args[++i]; break;
					// A new folder under the temp path that does not exist yet, so the game sees
					// empty storage, as on a first run.
					case "--new": storage = Path.Combine(Path.GetTempPath(), "phone-" + Guid.NewGuid().ToString("N")); break;
					case "--server-data": serverData = args[++i]; break;
					case "--commands": commands = args[++i]; break;
					case "--scene": scene = args[++i]; break;
					// Any argument not listed above, including a bare value, prints the usage and
					// ends with exit code 2 before anything starts.
					default: Console.Error.WriteLine(Usage); return 2;
				}
			}
			if (storage == null)
			{
				// With neither --data nor --new, one fixed folder under the temp path is reused
				// across runs; it is seeded from player/phone only when it does not exist yet, so
				// saves from earlier runs stay.
				storage = Path.Combine(Path.GetTempPath(), "gameclient-phone");
				if (!Directory.Exists(storage)) { Seed(Path.Combine(root, "player", "phone"), storage); }
			}
			using (var phone = new Phone(root, storage, serverData, Console.Out, scene))
			{
				// Runs as a typed "wait 60" would, so the line is echoed and everything the boot
				// scene shows prints as gained.
				phone.Run("wait 60");
				var input = commands != null ? new StreamReader(commands) : Console.In;
				string line;
				// Stops at the end of the input, or when Run returns false on quit or on the
				// engine's own quit request.
				while ((line = input.ReadLine()) != null && phone.Run(line)) { }
			}
			return 0;
		}

		/// <summary>The phone that has the game installed and registered: its save and settings.</summary>
		static void Seed(string from, string to)
		{
			// Copies only the folder's top-level files; subfolders are not copied.
			Directory.CreateDirectory(to);
			foreach (var file in Directory.GetFiles(from)) { File.Copy(file, Path.Combine(to, Path.GetFileName(file))); }
		}

		/// <summary>The checkout's root: the folder holding Game.sln, above the program.</summary>
		static string Root()
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			// Climbs from the program's folder toward the drive root; with no Game.sln anywhere
			// above, the current directory is used instead.
			while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Game.sln"))) { dir = dir.Parent; }
			return dir != null ? dir.FullName : Directory.GetCurrentDirectory();
		}
	}
}
