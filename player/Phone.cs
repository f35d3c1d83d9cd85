// The start: does the phone's part. It starts the game-server stand-in, sends the game's hosts to it, boots the first
// scene on the Unity stand-in and ticks frames; its commands stand in for the screen and the touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using HedgehogTeam.EasyTouch;
using Spine.Unity;

namespace Player
{
	/// <summary>The phone the game runs on: its storage folder, the server it reaches, its screen and the finger.</summary>
	public sealed class Phone : IDisposable
	{
		/// <summary>The hosts that GameManager names for its servers.</summary>
		static readonly string[] s_Hosts = { "api-release.example", "api-beta.example", "api-alpha.example" };

		readonly GameServer.Server m_Server;
		readonly TextWriter m_Out;
		List<string> m_Shown = new List<string>();

		/// <summary>The name of the blank sprite a scene build gives an Image that the table gives none (named after its field).</summary>
		const string BlankSprite = "m_Sprite";

		/// <summary>The skeleton tracks that the screen lists.</summary>
		const int SpineTracks = 16;

		/// <summary>Frames ticked after each touch, before the screen is read again.</summary>
		public int SettleFrames = 30;

		/// <summary>Boots the first scene of the table, or the scene named (a debug boot, as DebugTitle is); names after a comma
		/// are loaded over it, additively (as the game loads the DebugWindow).</summary>
		public Phone(string root, string storage, string serverData, TextWriter output, string scene = null)
		{
			m_Out = output;
			m_Server = new GameServer.Server(serverData);
			m_Server.Start();
			Environment.SetEnvironmentVariable("STANDIN_HOSTS", string.Join(";", s_Hosts.Select(h => h + "=" + m_Server.Url)));
			Engine.LogReceived += OnLog;
			Engine.Start(Path.Combine(root, "src", "Resources"), storage, scene == null);
			if (scene == null) { return; }
			var names = scene.Split(',');
			UnityEngine.SceneManagement.SceneManager.LoadScene(names[0]);
			foreach (var name in names.Skip(1)) { UnityEngine.SceneManagement.SceneManager.LoadScene(name, UnityEngine.SceneManagement.LoadSceneMode.Additive); }
		}

		void OnLog(LogEntry entry)
		{
			if (entry.type == LogType.Error || entry.type == LogType.Exception)
			{
				m_Out.WriteLine("! " + entry.message + (entry.type == LogType.Exception ? "\n" + entry.stackTrace : ""));
			}
			else if (entry.message.StartsWith("OpenURL "))
			{
				m_Out.WriteLine("! " + entry.message);
			}
		}

		public void Dispose()
		{
			Engine.LogReceived -= OnLog;
			m_Server.Dispose();
		}

		#region Screen
		/// <summary>
		/// What is shown: each active text, button, toggle, input and slider, named image (sprite or texture), skeleton's
		/// animations or, for a still skeleton, its data and place, world object in view, and what else takes a touch, by path;
		/// then the push notifications left on the device.
		/// </summary>
		public List<string> Screen()
		{
			var lines = new List<string>();
			foreach (var pair in Paths())
			{
				var go = pair.Value;
				foreach (var c in go.GetComponents<Component>())
				{
					if (c is Text) { lines.Add(pair.Key + "  \"" + ((Text)c).text.Replace("\n", "\\n") + "\""); }
					else if (c is Button) { lines.Add(pair.Key + "  [button]"); }
					else if (c is Toggle) { lines.Add(pair.Key + "  [toggle " + (((Toggle)c).isOn ? "on" : "off") + "]"); }
					else if (c is InputField) { lines.Add(pair.Key + "  [input \"" + ((InputField)c).text + "\"]"); }
					else if (c is Image && ((Image)c).sprite != null && ((Image)c).sprite.name != BlankSprite) { lines.Add(pair.Key + "  [image " + ((Image)c).sprite.name + "]"); }
					else if (c is SkeletonAnimation && Animations(((SkeletonAnimation)c).state) != "") { lines.Add(pair.Key + "  [spine " + Animations(((SkeletonAnimation)c).state) + "]"); }
					else if (c is Slider) { lines.Add(pair.Key + "  [slider " + ((Slider)c).value.ToString("0.##", CultureInfo.InvariantCulture) + "]"); }
					else if (c is Collider2D && OnScreen((Collider2D)c)) { lines.Add(pair.Key + "  [object]"); }
					else if (c is RawImage && ((RawImage)c).texture != null) { lines.Add(pair.Key + "  [image " + ((RawImage)c).texture.name + "]"); }
					else if (c is SkeletonRenderer && !(c is SkeletonAnimation)) { lines.Add(pair.Key + "  " + Skeleton((SkeletonRenderer)c)); }
					else if (c is UnityEngine.EventSystems.IPointerDownHandler && !(c is Selectable)) { lines.Add(pair.Key + "  [touch]"); }
				}
			}
			lines.AddRange(PushService.Delivered.Select(from => "[notification " + from + "]"));
			return lines;
		}

		/// <summary>The animations playing on a skeleton's tracks, by track.</summary>
		static string Animations(Spine.AnimationState state)
		{
			var names = new List<string>();
			for (int track = 0; state != null && track < SpineTracks; track++)
			{
				var entry = state.GetCurrent(track);
				if (entry != null) { names.Add(entry.animation.name); }
			}
			return string.Join(", ", names);
		}

		/// <summary>"[skeleton DATA at x, y]": the skeleton's data asset, its place in the world, and its size, turn (degrees) and flip when it has them.</summary>
		static string Skeleton(SkeletonRenderer skeleton)
		{
			var data = skeleton.skeletonDataAsset != null ? skeleton.skeletonDataAsset.name : "";
			var t = skeleton.transform;
			var size = Mathf.Abs(t.lossyScale.x);
			var angle = Mathf.Round(t.eulerAngles.z) % 360f;
			return string.Format(CultureInfo.InvariantCulture, "[skeleton {0} at {1:0}, {2:0}{3}{4}{5}]", data, t.position.x, t.position.y,
				Mathf.Abs(size - 1f) > 0.001f ? " size " + size.ToString("0.##", CultureInfo.InvariantCulture) : "",
				angle != 0f ? " turn " + angle : "", t.lossyScale.x < 0 ? " flipped" : "");
		}

		/// <summary>Whether the main camera shows the middle of a world object (one a tap can reach).</summary>
		static bool OnScreen(Collider2D collider)
		{
			if (!collider.enabled || Camera.main == null) { return false; }
			var point = Camera.main.WorldToScreenPoint(collider.bounds.center);
			return point.x >= 0 && point.x <= UnityEngine.Screen.width && point.y >= 0 && point.y <= UnityEngine.Screen.height;
		}

		/// <summary>The active objects by path; a name that stands twice under one parent takes [n].</summary>
		Dictionary<string, GameObject> Paths()
		{
			var paths = new Dictionary<string, GameObject>();
			Walk(Engine.LiveRoots().ToList(), "", paths);
			return paths;
		}

		static void Walk(List<GameObject> objects, string prefix, Dictionary<string, GameObject> paths)
		{
			var seen = new Dictionary<string, int>();
			foreach (var go in objects.Where(o => o && o.activeInHierarchy))
			{
				int n;
				seen[go.name] = n = seen.TryGetValue(go.name, out n) ? n + 1 : 1;
				var path = prefix + go.name + (n > 1 ? "[" + n + "]" : "");
				paths[path] = go;
				Walk(go.transform.Cast<Transform>().Select(t => t.gameObject).ToList(), path + "/", paths);
			}
		}

		/// <summary>The object at a path, or the only one whose path ends with it.</summary>
		public GameObject Find(string path)
		{
			var paths = Paths();
			GameObject go;
			if (paths.TryGetValue(path, out go)) { return go; }
			var matches = paths.Where(p => p.Key.EndsWith("/" + path)).ToArray();
			return matches.Length == 1 ? matches[0].Value : null;
		}

		/// <summary>Prints what the screen gained (+) and lost (-) since it was last read.</summary>
		public void PrintChanges()
		{
			var now = Screen();
			foreach (var line in m_Shown.Except(now)) { m_Out.WriteLine("- " + line); }
			foreach (var line in now.Except(m_Shown)) { m_Out.WriteLine("+ " + line); }
			m_Shown = now;
		}

		public void PrintScreen()
		{
			m_Shown = Screen();
			foreach (var line in m_Shown) { m_Out.WriteLine("  " + line); }
		}
		#endregion

		#region Commands
		/// <summary>Runs one command line; false when it asks to quit.</summary>
		public bool Run(string line)
		{
			var words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) { return true; }
			m_Out.WriteLine("> " + line.Trim());
			switch (words[0])
			{
				case "show": PrintScreen(); return true;
				case "wait": Wait(words.Length > 1 ? words[1] : SettleFrames.ToString()); break;
				case "tap": Touch(words, go => Pointer.Tap(go) || TouchWorld(go, Gestures.Tap)); break;
				case "hold":
					Touch(words, go =>
					{
						if (!(go.transform is RectTransform)) { return TouchWorld(go, Gestures.LongTap); }
						var pressed = Pointer.Press(go);
						Engine.Tick(words.Length > 2 ? int.Parse(words[2]) : 30);
						return Pointer.Release(go) && pressed;
					});
					break;
				case "type":
					Touch(words, go => go.GetComponent<InputField>() != null && Pointer.Type(go.GetComponent<InputField>(), words.Length > 2 ? words[2] : ""));
					break;
				case "drag":
					Touch(words, go =>
					{
						if (words.Length < 3) { return false; }
						if (go.GetComponent<QuickDrag>() == null) { return Pointer.Drag(go, Vector(words[2])); }
						Gestures.Drag(go, Vector(words[2]));
						return true;
					});
					break;
				case "slide":
					Touch(words, go => Pointer.Slide(go.GetComponent<Slider>(), words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0f));
					break;
				case "swipe":
					Gestures.Swipe((EasyTouch.SwipeDirection)Enum.Parse(typeof(EasyTouch.SwipeDirection), words[1], true));
					Engine.Tick(SettleFrames);
					break;
				case "push": PushService.Deliver(words.Length > 1 ? words[1] : ""); Engine.Tick(SettleFrames); break;
				case "pause": Engine.Pause(true); Engine.Tick(SettleFrames); break;
				case "resume": Engine.Pause(false); Engine.Tick(SettleFrames); break;
				case "quit": Engine.Quit(); return false;
				default: m_Out.WriteLine("? commands: show, tap PATH, hold PATH [FRAMES], type PATH TEXT, slide PATH VALUE, drag PATH DX,DY, swipe left|right|up|down, wait [FRAMES | SECONDSs], push FROM, pause, resume, quit"); return true;
			}
			PrintChanges();
			return !Engine.QuitRequested;
		}

		/// <summary>"wait N": N frames, as fast as they run; "wait Ns": N seconds of the phone's own clock too, a frame each 1/30 s
		/// (for what the game times by the wall clock, as the town's present timer).</summary>
		static void Wait(string amount)
		{
			if (!amount.EndsWith("s")) { Engine.Tick(int.Parse(amount)); return; }
			var frames = (int)(double.Parse(amount.TrimEnd('s'), System.Globalization.CultureInfo.InvariantCulture) / Engine.FrameStep);
			for (int i = 0; i < frames; i++)
			{
				Engine.Tick();
				System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Engine.FrameStep));
			}
		}

		/// <summary>A tap (or long tap) that no UI takes: an EasyTouch gesture where the screen shows the object (a world object through
		/// the main camera, at its 2D collider's shape when it has one).</summary>
		static bool TouchWorld(GameObject go, Action<Vector2, GameObject> gesture)
		{
			if (go.transform is RectTransform)
			{
				var canvas = go.GetComponentInParent<Canvas>();
				gesture(RectTransformUtility.WorldToScreenPoint(canvas != null ? canvas.worldCamera : null, go.transform.position), go);
				return true;
			}
			if (Camera.main == null) { return false; }
			var collider = go.GetComponent<Collider2D>();
			gesture(Camera.main.WorldToScreenPoint(collider != null ? collider.bounds.center : go.transform.position), go);
			return true;
		}

		/// <summary>"DX,DY": a move on the screen, in pixels, y up.</summary>
		static Vector2 Vector(string text)
		{
			var parts = text.Split(',');
			return new Vector2(float.Parse(parts[0], CultureInfo.InvariantCulture), parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 0f);
		}

		void Touch(string[] words, Func<GameObject, bool> touch)
		{
			var go = words.Length > 1 ? Find(words[1]) : null;
			if (go == null) { m_Out.WriteLine("? nothing shown at " + (words.Length > 1 ? words[1] : "")); return; }
			if (!touch(go)) { m_Out.WriteLine("? " + words[1] + " takes no touch"); }
			Engine.Tick(SettleFrames);
		}
		#endregion
	}
}
