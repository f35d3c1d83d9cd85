using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Tests
{
	/// <summary>
	/// Runs the game from its start, the player (player/), in a process of its own, as the README's start command does:
	/// with a phone storage and server answers of the test's own, and the commands a test gives; returns what it printed.
	/// </summary>
	sealed class PlayerRun
	{
		/// <summary>
		/// Walks up from the test binary's folder to the first folder holding Game.sln; the stubs,
		/// player and tests/data paths all hang off it. With no Game.sln above, dir.Parent ends as
		/// null and the loop throws.
		/// </summary>
		public static readonly string Root = FindRoot();

		/// <summary>
		/// Each run gets its own GUID-named temp folders, so tests never share phone storage or
		/// server answers.
		/// </summary>
		public readonly string Storage = NewFolder("phone");
		public readonly string ServerData = NewFolder("server");

		public PlayerRun()
		{
			// Server answers start as a copy of stubs/GameServer/data, so Answer overwrites files
			// in this run's copy and leaves the stub tree as it is.
			Copy(Path.Combine(Root, "stubs", "GameServer", "data"), ServerData);
		}

		/// <summary>The phone already has the game, registered (player/phone).</summary>
		public PlayerRun Registered()
		{
			Copy(Path.Combine(Root, "player", "phone"), Storage);
			return this;
		}

		/// <summary>The server answers the API path with this JSON (or with a file under tests/data, "@name").</summary>
		public PlayerRun Answer(string apiPath, string json)
		{
			// apiPath may hold subfolders, e.g. "presentbox/receive.id=62.json"; its folder is
			// created first because File.WriteAllText creates none.
			var file = Path.Combine(ServerData, apiPath);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			// "@name" reads tests/data/name; any other text is written as the answer itself.
			File.WriteAllText(file, json.StartsWith("@") ? File.ReadAllText(Path.Combine(Root, "tests", "data", json.Substring(1))) : json);
			return this;
		}

		public string Run(params string[] commands) { return RunScene(null, commands); }

		public string RunScene(string scene, params string[] commands)
		{
			// The script sits beside the phone folder, named after it
			// (gametest-phone-<guid>.commands), so it never lands inside the storage the player
			// reads.
			var script = Path.Combine(Storage, "..", Path.GetFileName(Storage) + ".commands");
			// "quit" always comes after the test's commands.
			File.WriteAllLines(script, commands.Concat(new[] { "quit" }));
			var info = new ProcessStartInfo("dotnet")
			{
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			// ArgumentList passes each entry as one argument, so temp paths with spaces stay
			// whole. Player.dll is taken from beside this test assembly.
			foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--data", Storage, "--server-data", ServerData, "--commands", script })
			{
				info.ArgumentList.Add(arg);
			}
			if (scene != null)
			{
				info.ArgumentList.Add("--scene");
				info.ArgumentList.Add(scene);
			}
			using (var process = Process.Start(info))
			{
				// Stderr is read asynchronously while stdout is read to the end, so a full stderr
				// pipe cannot stall the child while only stdout is drained.
				var error = process.StandardError.ReadToEndAsync();
				var output = process.StandardOutput.ReadToEnd();
				// 120000 ms is two minutes; after a kill, what was printed is still returned.
				if (!process.WaitForExit(120000)) { process.Kill(); }
				// Stderr goes after stdout, so exceptions written there reach the text the tests
				// search.
				return output + error.Result;
			}
		}

		static string NewFolder(string kind)
		{
			var dir = Path.Combine(Path.GetTempPath(), "gametest-" + kind + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		static void Copy(string from, string to)
		{
			foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
			{
				// GetRelativePath keeps the subfolder layout of the source under the target.
				var target = Path.Combine(to, Path.GetRelativePath(from, file));
				Directory.CreateDirectory(Path.GetDirectoryName(target));
				File.Copy(file, target, true);
			}
		}

		static string FindRoot()
		{
			var dir = new DirectoryInfo(AppContext.BaseDirectory);
			// Stops at the nearest ancestor with Game.sln.
			while (!File.Exists(Path.Combine(dir.FullName, "Game.sln"))) { dir = dir.Parent; }
			return dir.FullName;
		}
	}
}
