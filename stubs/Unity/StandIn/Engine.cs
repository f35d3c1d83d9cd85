// Stand-in for the Unity engine's player loop: the live objects, the MonoBehaviour messages, coroutines, Destroy and scene loads, ticked frame by frame by the player and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
	/// <summary>A scene as the engine holds it: its root objects and whether it is loaded.</summary>
	internal sealed class SceneData
	{
		public string name;
		public int handle;
		public bool isLoaded;
		public bool isAsset;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	/// <summary>A message written through UnityEngine.Debug.</summary>
	public sealed class LogEntry
	{
		public LogType type;
		public string message;
		public string stackTrace;

		public override string ToString() { return type + ": " + message; }
	}

	/// <summary>
	/// The frame loop. Start() points it at the game's Resources folder (the scene table and asset values) and at a
	/// folder for PlayerPrefs and persistentDataPath; Tick() runs frames. Each frame: Start, FixedUpdate (once: the physics
	/// step is the frame's), Update, coroutines, LateUpdate, end-of-frame coroutines, Destroy, then the scene loads
	/// asked for in it. Time advances a fixed step a frame.
	/// </summary>
	public static class Engine
	{
		/// <summary>
		/// Each frame moves time on by this fixed step, whatever the real time taken, so 30 ticks
		/// make one second. In Unity the step follows the real length of the frame.
		/// </summary>
		public const float FrameStep = 1f / 30f;

		public static int Frame { get; private set; }
		public static string ResourcesFolder { get; private set; }
		public static string DataFolder { get; private set; }
		/// <summary>Set when the game calls Application.Quit().</summary>
		public static bool QuitRequested { get; internal set; }
		public static readonly List<LogEntry> Logs = new List<LogEntry>();
		public static event Action<LogEntry> LogReceived;
		/// <summary>Runs each frame after the scripts' Update: what the engine's plug-ins drive on the frame clock (tweens, skeletons, state machines).</summary>
		internal static event Action Updating;
		/// <summary>Runs at Start(): the plug-ins clear what they hold, so each start begins clean.</summary>
		internal static event Action Resetting;

		internal static SceneTable Table;
		internal static SceneData ActiveSceneData;
		internal static SceneData DontDestroyScene;
		internal static readonly SceneData AssetScene = new SceneData { name = "(assets)", isAsset = true };
		internal static readonly List<SceneData> Scenes = new List<SceneData>();
		internal static int Building;

		static int s_NextHandle;
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<Tuple<Object, float>> s_Destroys = new List<Tuple<Object, float>>();
		/// <summary>Scene loads and unloads, each with the frame at whose end it is done.</summary>
		static readonly List<Tuple<int, Action>> s_SceneOperations = new List<Tuple<int, Action>>();
		static readonly List<Tuple<int, Action>> s_Answers = new List<Tuple<int, Action>>();
		static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
		static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
		static readonly Dictionary<string, object> s_Resources = new Dictionary<string, object>();

		#region Start
		/// <summary>Clears every object (what is still held of them reads as destroyed) and starts again at frame 0 with the given
		/// folders; loads the first scene of the table when asked.</summary>
		public static void Start(string resourcesFolder, string dataFolder, bool loadFirstScene = false)
		{
			var held = DontDestroyScene == null ? new GameObject[0] : LiveRoots().Concat(AssetScene.roots).SelectMany(r => r.SelfAndDescendants(true)).ToArray();
			foreach (var go in held)
			{
				foreach (var component in go.m_Components) { component.m_Destroyed = true; }
				go.m_Destroyed = true;
			}
			s_Behaviours.Clear();
			s_Coroutines.Clear();
			s_Destroys.Clear();
			s_SceneOperations.Clear();
			s_Answers.Clear();
			s_Resources.Clear();
			Scenes.Clear();
			AssetScene.roots.Clear();
			Logs.Clear();
			Frame = 0;
			Building = 0;
			QuitRequested = false;
			UnityEngine.Random.Reset();
			SceneManager.Reset();
			Resetting?.Invoke();
			ResourcesFolder = Path.GetFullPath(resourcesFolder);
			DataFolder = Path.GetFullPath(dataFolder);
			Directory.CreateDirectory(DataFolder);
			PlayerPrefs.Load();
			Table = new SceneTable(Path.Combine(ResourcesFolder, "Scenes.json"));
			DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", handle = ++s_NextHandle, isLoaded = true };
			ActiveSceneData = new SceneData { name = "", handle = ++s_NextHandle, isLoaded = true };
			Scenes.Add(ActiveSceneData);
			if (loadFirstScene)
			{
				LoadScene(Table.SceneName(0), LoadSceneMode.Single, null);
				RunSceneOperations();
			}
		}

		/// <summary>The root objects of every loaded scene and of DontDestroyOnLoad.</summary>
		public static IEnumerable<GameObject> LiveRoots()
		{
			return Scenes.Where(s => s.isLoaded).SelectMany(s => s.roots).Concat(DontDestroyScene.roots).ToArray();
		}
		#endregion

		#region Frame loop
		/// <summary>Runs the given number of frames.</summary>
		public static void Tick(int frames = 1)
		{
			for (int i = 0; i < frames && !QuitRequested; i++) { RunFrame(); }
		}

		static void RunFrame()
		{
			RunStarts();
			foreach (var b in s_Behaviours.ToArray())
			{
				// FixedUpdate runs exactly once a frame here, just before Update. Unity calls it
				// on its own fixed timestep, so it may run zero, one or several times in a frame,
				// depending on how long the frame took.
				if (b.m_Started && b.m_OnEnableCalled && !b.m_Destroyed) { Call(b, "FixedUpdate"); }
			}
			foreach (var b in s_Behaviours.ToArray())
			{
				if (b.m_Started && b.m_OnEnableCalled && !b.m_Destroyed) { Call(b, "Update"); }
			}
			try
			{
				Updating?.Invoke();
			}
			catch (Exception e)
			{
				LogException(e);
			}
			RunAnswers();
			RunCoroutines(false);
			foreach (var b in s_Behaviours.ToArray())
			{
				if (b.m_Started && b.m_OnEnableCalled && !b.m_Destroyed) { Call(b, "LateUpdate"); }
			}
			RunCoroutines(true);
			RunDestroys();
			RunSceneOperations();
			Frame++;
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				var pending = s_Behaviours.Where(b => !b.m_Started && b.m_OnEnableCalled && !b.m_Destroyed).ToArray();
				if (pending.Length == 0) { return; }
				foreach (var b in pending)
				{
					if (b.m_Started || !b.m_OnEnableCalled || b.m_Destroyed) { continue; }
					b.m_Started = true;
					var routine = Call(b, "Start") as IEnumerator;
					if (routine != null) { StartCoroutine(b, routine); }
				}
			}
		}

		/// <summary>Sends OnApplicationPause to every live script.</summary>
		public static void Pause(bool pause) { Broadcast("OnApplicationPause", pause); }

		/// <summary>Sends OnApplicationQuit to every live script and ends the loop.</summary>
		public static void Quit()
		{
			Broadcast("OnApplicationQuit", null);
			QuitRequested = true;
		}

		static void Broadcast(string message, object value)
		{
			foreach (var b in s_Behaviours.ToArray())
			{
				if (!b.m_Destroyed && b.m_Awoken) { SendMessage(b, message, value); }
			}
		}

		/// <summary>Runs what a plug-in answers (a store, an ad network) on the frame clock, in a frame after this one.</summary>
		internal static void Later(Action answer) { s_Answers.Add(Tuple.Create(Frame, answer)); }

		static void RunAnswers()
		{
			foreach (var answer in s_Answers.Where(a => a.Item1 < Frame).ToArray())
			{
				s_Answers.Remove(answer);
				try
				{
					answer.Item2();
				}
				catch (Exception e)
				{
					LogException(e);
				}
			}
		}
		#endregion

		#region Messages
		static MethodInfo FindMethod(Type type, string name, int parameters)
		{
			var key = type.FullName + "." + name + "/" + parameters;
			MethodInfo method;
			if (s_Methods.TryGetValue(key, out method)) { return method; }
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition);
				if (method != null) { break; }
			}
			s_Methods[key] = method;
			return method;
		}

		/// <summary>Calls a message that takes no argument, as Unity does, logging what it throws.</summary>
		internal static object Call(MonoBehaviour target, string name)
		{
			var method = FindMethod(target.GetType(), name, 0);
			return method == null ? null : Invoke(target, method, null);
		}

		/// <summary>Calls a method by name with no argument or with the one given (SendMessage, StartCoroutine(string)).</summary>
		internal static object InvokeMethod(MonoBehaviour target, string name, object value)
		{
			var method = (value != null ? FindMethod(target.GetType(), name, 1) : null) ?? FindMethod(target.GetType(), name, 0) ?? FindMethod(target.GetType(), name, 1);
			if (method == null) { return null; }
			var args = method.GetParameters().Length == 0 ? null : new[] { value ?? DefaultOf(method.GetParameters()[0].ParameterType) };
			return Invoke(target, method, args);
		}

		internal static void SendMessage(MonoBehaviour target, string name, object value) { InvokeMethod(target, name, value); }

		/// <summary>Whether the script has a message of that name taking one argument.</summary>
		internal static bool HasMessage(MonoBehaviour target, string name) { return FindMethod(target.GetType(), name, 1) != null; }

		static object DefaultOf(Type type) { return type.IsValueType ? Activator.CreateInstance(type) : null; }

		internal static object Invoke(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static void LogException(Exception e)
		{
			Log(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace);
		}

		internal static void Log(LogType type, string message, string stackTrace)
		{
			var entry = new LogEntry { type = type, message = message, stackTrace = stackTrace };
			Logs.Add(entry);
			if (Logs.Count > 5000) { Logs.RemoveRange(0, 1000); }
			LogReceived?.Invoke(entry);
			Application.RaiseLogMessage(entry);
		}
		#endregion

		#region Objects
		/// <summary>Finds a type by its full name (or, failing that, its plain name) in the loaded assemblies.</summary>
		public static Type FindType(string name)
		{
			Type type;
			if (s_Types.TryGetValue(name, out type)) { return type; }
			LoadReferencedAssemblies();
			var all = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a =>
			{
				try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); }
			}).ToArray();
			type = all.FirstOrDefault(t => t.FullName == name) ?? all.FirstOrDefault(t => t.FullName?.Replace('+', '.') == name);
			if (type == null)
			{
				var named = all.Where(t => t.Name == name && typeof(Object).IsAssignableFrom(t)).ToArray();
				if (named.Length == 1) { type = named[0]; }
			}
			s_Types[name] = type;
			return type;
		}

		/// <summary>Loads the program's own assemblies beside it (the game's scripts load only when first used, and a scene names them first).</summary>
		static void LoadReferencedAssemblies()
		{
			var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
			foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				var name = Path.GetFileNameWithoutExtension(file);
				if (loaded.Contains(name) || name.StartsWith("System") || name.StartsWith("Microsoft")) { continue; }
				try { Assembly.LoadFrom(file); } catch (BadImageFormatException) { }
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(RectTransform) || type == typeof(Transform))
			{
				if (type == typeof(RectTransform) && !(go.m_Transform is RectTransform)) { ReplaceTransform(go, new RectTransform()); }
				return go.m_Transform;
			}
			if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
			{
				Debug.LogError("AddComponent: " + type + " can't be added");
				return null;
			}
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required != null && go.GetComponent(required) == null) { AddComponent(go, required); }
				}
			}
			var component = (Component)Activator.CreateInstance(type, true);
			component.m_GameObject = go;
			Serialization.ApplyDefaults(component, 0);
			go.m_Components.Add(component);
			var behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				s_Behaviours.Add(behaviour);
				RefreshBehaviour(behaviour);
			}
			return component;
		}

		static void ReplaceTransform(GameObject go, Transform replacement)
		{
			var old = go.m_Transform;
			replacement.m_GameObject = go;
			replacement.localPosition = old.localPosition;
			replacement.localRotation = old.localRotation;
			replacement.localScale = old.localScale;
			replacement.m_Parent = old.m_Parent;
			if (old.m_Parent != null) { old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = replacement; }
			foreach (var child in old.m_Children)
			{
				child.m_Parent = replacement;
				replacement.m_Children.Add(child);
			}
			go.m_Transform = replacement;
			go.m_Components[go.m_Components.IndexOf(old)] = replacement;
		}

		internal static bool IsLive(GameObject go) { return go.m_Scene != null && !go.m_Scene.isAsset && !go.m_Destroyed; }

		/// <summary>Brings the scripts under an object up to its active state: Awake, OnEnable, OnDisable, and stops coroutines of what went inactive.</summary>
		internal static void RefreshActivation(GameObject go)
		{
			if (Building > 0 || !IsLive(go)) { return; }
			foreach (var component in go.m_Components.ToArray())
			{
				var behaviour = component as MonoBehaviour;
				if (behaviour != null) { RefreshBehaviour(behaviour); }
			}
			foreach (var child in go.m_Transform.m_Children.ToArray()) { RefreshActivation(child.gameObject); }
		}

		static void RefreshBehaviour(MonoBehaviour b)
		{
			var go = b.m_GameObject;
			if (Building > 0 || go == null || !IsLive(go) || b.m_Destroyed) { return; }
			if (go.activeInHierarchy && !b.m_Awoken)
			{
				b.m_Awoken = true;
				Call(b, "Awake");
				if (b.m_Destroyed || go.m_Destroyed) { return; }
			}
			bool shouldEnable = b.m_Awoken && b.enabled && go.activeInHierarchy;
			if (shouldEnable && !b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = true;
				Call(b, "OnEnable");
			}
			else if (!shouldEnable && b.m_OnEnableCalled)
			{
				b.m_OnEnableCalled = false;
				Call(b, "OnDisable");
			}
			if (!go.activeInHierarchy) { StopCoroutines(b, c => true); }
		}

		/// <summary>Moves an object under a new parent (or to the root of its scene), keeping it in the parent's scene.</summary>
		internal static void Reparent(GameObject go, Transform parent)
		{
			var t = go.m_Transform;
			if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); }
			else { go.m_Scene?.roots.Remove(go); }
			t.m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(t);
				SetScene(go, parent.gameObject.m_Scene);
			}
			else
			{
				var scene = go.m_Scene == null || go.m_Scene.isAsset && Building == 0 ? ActiveSceneData : go.m_Scene;
				scene.roots.Add(go);
				SetScene(go, scene);
			}
			RefreshActivation(go);
		}

		static void SetScene(GameObject go, SceneData scene)
		{
			go.m_Scene = scene;
			foreach (var child in go.m_Transform.m_Children) { SetScene(child.gameObject, scene); }
		}

		internal static void MoveToDontDestroy(GameObject go)
		{
			// Calling DontDestroyOnLoad on an object that has a parent leaves it where it is, and
			// no message is logged. Unity logs a warning that DontDestroyOnLoad only works for
			// root objects.
			if (go.m_Transform.m_Parent != null || !IsLive(go)) { return; }
			go.m_Scene.roots.Remove(go);
			DontDestroyScene.roots.Add(go);
			SetScene(go, DontDestroyScene);
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
		{
			foreach (var go in LiveRoots().SelectMany(r => r.SelfAndDescendants(includeInactive)))
			{
				if (type.IsInstanceOfType(go)) { yield return go; continue; }
				foreach (var c in go.m_Components.ToArray())
				{
					if (type.IsInstanceOfType(c) && !c.m_Destroyed) { yield return c; }
				}
			}
		}

		/// <summary>Instantiate: a deep copy of the object and its children, references inside pointing into the copy.</summary>
		internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			if (original == null) { throw new ArgumentException("The Object you want to instantiate is null."); }
			var sourceObject = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceObject == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				Serialization.CopySerialized(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			Building++;
			GameObject clone;
			try
			{
				clone = CloneTree(sourceObject, map);
				foreach (var pair in map.ToArray())
				{
					if (pair.Key is Component && !(pair.Key is Transform)) { Serialization.CopySerialized(pair.Key, pair.Value, map); }
				}
				clone.name = sourceObject.name + "(Clone)";
				clone.m_Scene = null;
				var position = sourceObject.m_Transform.position;
				Reparent(clone, parent);
				if (worldPositionStays) { clone.m_Transform.position = position; }
			}
			finally
			{
				Building--;
			}
			RefreshActivation(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
		{
			var sourceTransform = source.m_Transform;
			var transform = sourceTransform is RectTransform ? new RectTransform() : new Transform();
			var go = new GameObject(source.name, transform, (SceneData)null) { tag = source.tag, layer = source.layer };
			if (!source.activeSelf) { go.SetActive(false); }
			transform.localPosition = sourceTransform.localPosition;
			transform.localRotation = sourceTransform.localRotation;
			transform.localScale = sourceTransform.localScale;
			var rect = sourceTransform as RectTransform;
			if (rect != null)
			{
				var copy = (RectTransform)transform;
				copy.anchorMin = rect.anchorMin;
				copy.anchorMax = rect.anchorMax;
				copy.pivot = rect.pivot;
				copy.sizeDelta = rect.sizeDelta;
			}
			map[source] = go;
			map[sourceTransform] = transform;
			foreach (var component in source.m_Components)
			{
				if (component is Transform) { continue; }
				var copy = (Component)Activator.CreateInstance(component.GetType(), true);
				copy.m_GameObject = go;
				go.m_Components.Add(copy);
				if (component is Behaviour && !((Behaviour)component).enabled) { ((Behaviour)copy).enabled = false; }
				if (copy is MonoBehaviour) { s_Behaviours.Add((MonoBehaviour)copy); }
				map[component] = copy;
			}
			foreach (var child in sourceTransform.m_Children)
			{
				var childCopy = CloneTree(child.gameObject, map);
				childCopy.m_Transform.m_Parent = transform;
				transform.m_Children.Add(childCopy.m_Transform);
			}
			return go;
		}
		#endregion

		#region Destroy
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			s_Destroys.Add(Tuple.Create(obj, Time.time + delay));
		}

		static void RunDestroys()
		{
			var due = s_Destroys.Where(d => d.Item2 <= Time.time + 1e-4f).ToArray();
			foreach (var d in due)
			{
				s_Destroys.Remove(d);
				DestroyNow(d.Item1);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) { return; }
			var go = obj as GameObject;
			if (go != null)
			{
				DestroyGameObject(go);
				var t = go.m_Transform;
				if (t.m_Parent != null) { t.m_Parent.m_Children.Remove(t); }
				else { go.m_Scene?.roots.Remove(go); }
				return;
			}
			var transform = obj as Transform;
			if (transform != null) { DestroyNow(transform.gameObject); return; }
			var component = obj as Component;
			if (component != null)
			{
				DestroyComponent(component);
				component.m_GameObject?.m_Components.Remove(component);
				return;
			}
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			if (go.m_Destroyed) { return; }
			foreach (var component in go.m_Components.ToArray()) { DestroyComponent(component); }
			go.m_Destroyed = true;
			foreach (var child in go.m_Transform.m_Children.ToArray()) { DestroyGameObject(child.gameObject); }
		}

		static void DestroyComponent(Component component)
		{
			if (component.m_Destroyed) { return; }
			var b = component as MonoBehaviour;
			if (b != null)
			{
				if (b.m_OnEnableCalled)
				{
					b.m_OnEnableCalled = false;
					Call(b, "OnDisable");
				}
				if (b.m_Awoken) { Call(b, "OnDestroy"); }
				StopCoroutines(b, c => true);
				s_Behaviours.Remove(b);
			}
			component.m_Destroyed = true;
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) { return null; }
			if (owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy || owner.m_Destroyed)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine { m_Owner = owner };
			coroutine.m_Stack.Push(routine);
			s_Coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
		{
			foreach (var c in s_Coroutines.Where(c => c.m_Owner == (object)owner && match(c)).ToArray()) { Finish(c); }
		}

		static void Finish(Coroutine c)
		{
			c.m_Done = true;
			c.m_Stack.Clear();
			s_Coroutines.Remove(c);
		}

		/// <summary>Runs a coroutine until it yields something to wait for, or ends.</summary>
		static void Step(Coroutine c)
		{
			while (!c.m_Done)
			{
				var top = c.m_Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					LogException(e);
					Finish(c);
					return;
				}
				if (c.m_Done) { return; }
				if (!moved)
				{
					c.m_Stack.Pop();
					if (c.m_Stack.Count == 0) { Finish(c); return; }
					continue;
				}
				var current = top.Current;
				if (current is IEnumerator && !(current is CustomYieldInstruction))
				{
					c.m_Stack.Push((IEnumerator)current);
					continue;
				}
				c.m_Waiting = current;
				c.m_WaitFrame = Frame;
				c.m_WaitTime = Time.time;
				return;
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in s_Coroutines.ToArray())
			{
				if (c.m_Done || !s_Coroutines.Contains(c)) { continue; }
				if (IsReady(c, endOfFrame)) { Step(c); }
			}
		}

		static bool IsReady(Coroutine c, bool endOfFrame)
		{
			var waiting = c.m_Waiting;
			if (waiting is WaitForEndOfFrame) { return endOfFrame; }
			if (endOfFrame) { return false; }
			if (waiting is Coroutine) { return ((Coroutine)waiting).m_Done; }
			if (waiting is AsyncOperation) { return ((AsyncOperation)waiting).isDone; }
			if (Frame <= c.m_WaitFrame) { return false; }
			if (waiting is WaitForSeconds) { return Time.time - c.m_WaitTime + 1e-4f >= ((WaitForSeconds)waiting).m_Seconds; }
			if (waiting is CustomYieldInstruction)
			{
				try { return !((CustomYieldInstruction)waiting).keepWaiting; }
				catch (Exception e) { LogException(e); Finish(c); return false; }
			}
			return true;
		}
		#endregion

		#region Scenes
		internal static void LoadScene(string name, LoadSceneMode mode, AsyncOperation operation)
		{
			s_SceneOperations.Add(Tuple.Create(Frame, (Action)(() => LoadSceneNow(name, mode, operation))));
		}

		/// <summary>An unload takes a frame more, as Unity's asynchronous unload does: a scene loaded meanwhile comes first.</summary>
		internal static void UnloadScene(SceneData scene, AsyncOperation operation)
		{
			s_SceneOperations.Add(Tuple.Create(Frame + 1, (Action)(() =>
			{
				if (scene.isLoaded) { UnloadSceneNow(scene); }
				operation.Complete();
			})));
		}

		static void RunSceneOperations()
		{
			Tuple<int, Action> operation;
			while ((operation = s_SceneOperations.FirstOrDefault(o => o.Item1 <= Frame)) != null)
			{
				s_SceneOperations.Remove(operation);
				operation.Item2();
			}
		}

		static void LoadSceneNow(string name, LoadSceneMode mode, AsyncOperation operation)
		{
			if (!Table.HasScene(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (var loaded in Scenes.Where(s => s.isLoaded).ToArray()) { UnloadSceneNow(loaded); }
			}
			var scene = new SceneData { name = name, handle = ++s_NextHandle };
			Scenes.Add(scene);
			if (mode == LoadSceneMode.Single) { ActiveSceneData = scene; }
			Building++;
			List<GameObject> roots;
			try
			{
				roots = Table.BuildScene(name, scene);
			}
			finally
			{
				Building--;
			}
			scene.isLoaded = true;
			foreach (var root in roots) { RefreshActivation(root); }
			SceneManager.RaiseSceneLoaded(new Scene(scene), mode);
			operation?.Complete();
		}

		static void UnloadSceneNow(SceneData scene)
		{
			foreach (var root in scene.roots.ToArray()) { DestroyNow(root); }
			scene.isLoaded = false;
			Scenes.Remove(scene);
			// When the active scene is unloaded, the first loaded scene still left becomes active;
			// if none is left, a new empty scene is made. Unity instead refuses to unload its last
			// loaded scene.
			if (ActiveSceneData == scene) { ActiveSceneData = Scenes.FirstOrDefault(s => s.isLoaded) ?? new SceneData { name = "", handle = ++s_NextHandle, isLoaded = true }; }
		}
		#endregion

		#region Resources
		/// <summary>Resources.Load: a prefab of the scene table, an asset with a values file, a text, or a blank placeholder for art.</summary>
		internal static Object LoadResource(string path, Type type)
		{
			var key = path + "|" + type.FullName;
			object cached;
			if (s_Resources.TryGetValue(key, out cached)) { return (Object)cached; }
			Object result = null;
			if (Table.HasPrefab(path))
			{
				var prefab = LoadPrefab(path);
				result = type.IsInstanceOfType(prefab) ? prefab : typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : null;
			}
			else if (typeof(ScriptableObject).IsAssignableFrom(type) && File.Exists(ValuesFile(path)))
			{
				result = ScriptableObject.CreateInstance(type);
				FillAsset((ScriptableObject)result, path);
			}
			else if (type == typeof(TextAsset) || type == typeof(Object))
			{
				var file = new[] { ".txt", ".json", ".bytes", ".csv" }.Select(e => Path.Combine(ResourcesFolder, path + e)).FirstOrDefault(File.Exists);
				if (file != null) { result = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) }; }
			}
			else if (Placeholder.IsArt(type))
			{
				result = Placeholder.Create(type, Path.GetFileName(path));
			}
			s_Resources[key] = result;
			return result;
		}

		static GameObject LoadPrefab(string path)
		{
			object cached;
			if (s_Resources.TryGetValue(path, out cached)) { return (GameObject)cached; }
			Building++;
			try
			{
				var prefab = Table.BuildPrefab(path, AssetScene);
				s_Resources[path] = prefab;
				return prefab;
			}
			finally
			{
				Building--;
			}
		}

		static string ValuesFile(string name) { return FindFile(name + ".json") ?? Path.Combine(ResourcesFolder, name + ".json"); }

		/// <summary>A file under the Resources folder, its path matched without regard to case, as asset bundle paths come lowercased.</summary>
		static string FindFile(string relative)
		{
			var folder = ResourcesFolder;
			foreach (var part in relative.Replace('\\', '/').Split('/'))
			{
				if (!Directory.Exists(folder)) { return null; }
				var match = Directory.EnumerateFileSystemEntries(folder).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
				if (match == null) { return null; }
				folder = match;
			}
			return File.Exists(folder) ? folder : null;
		}

		/// <summary>Fills an authored asset from its values file: the file of its path (Resources or asset bundle), else the one named after its type.
		/// A component field may take an inline { "$type": ... } (as a room item's skeleton of another kind than the field's).</summary>
		internal static void FillAsset(ScriptableObject asset, string path)
		{
			var file = (path != null ? FindFile(path + ".json") : null) ?? FindFile(asset.GetType().Name + ".json");
			if (file == null) { return; }
			using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(file))) { DateParseHandling = DateParseHandling.None })
			{
				Serialization.Populate(asset, JObject.Load(reader), new AssetObjects(Path.GetFileNameWithoutExtension(file)));
			}
		}

		/// <summary>What an asset's values make inline: a data asset (as a part's skeleton data), or a component on a blank object kept with the assets, named after the values file.</summary>
		sealed class AssetObjects : IReferenceResolver
		{
			readonly string m_Name;

			public AssetObjects(string name) { m_Name = name; }

			public Object Resolve(string reference, Type type) { return null; }

			public Object CreateInline(JObject spec, Type type)
			{
				var inlineType = FindType((string)spec["$type"]);
				if (inlineType == null || !type.IsAssignableFrom(inlineType)) { return null; }
				if (typeof(ScriptableObject).IsAssignableFrom(inlineType))
				{
					var asset = ScriptableObject.CreateInstance(inlineType);
					asset.name = m_Name;
					Serialization.Populate(asset, new JObject(spec.Properties().Where(p => p.Name != "$type")), this);
					return asset;
				}
				if (!typeof(Component).IsAssignableFrom(inlineType)) { return null; }
				var component = new GameObject(m_Name, null, AssetScene).AddComponent(inlineType);
				Serialization.Populate(component, new JObject(spec.Properties().Where(p => p.Name != "$type")), this);
				return component;
			}
		}
		#endregion
	}
}
