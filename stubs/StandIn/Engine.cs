// Stand-in for the engine's player loop: the scene, the fixed-step frame (Start, FixedUpdate,
// physics messages, Update, coroutines, invokes, OnGUI, end-of-frame destroys), levels, the
// settings, the log, and the input and screen that a host program feeds and reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
	public static class Engine
	{
		// Settings: environment variables, read once, settable by a host or a test.
		public static string DataFolder = Env("STANDIN_DATA", Path.Combine(Directory.GetCurrentDirectory(), "standin-data"));
		public static bool IsEditor = Env("STANDIN_EDITOR", "0") == "1";
		public static RuntimePlatform Platform = Enum.Parse<RuntimePlatform>(Env("STANDIN_PLATFORM", "LinuxPlayer"));
		public static int ScreenWidth = int.Parse(Env("STANDIN_SCREEN", "1024x768").Split('x')[0]);
		public static int ScreenHeight = int.Parse(Env("STANDIN_SCREEN", "1024x768").Split('x')[1]);
		public static string GraphicsDeviceName = Env("STANDIN_GPU_NAME", "Stand-in Graphics");
		public static string GraphicsDeviceVendor = Env("STANDIN_GPU_VENDOR", "Stand-in");
		public static bool ShaderSupported = Env("STANDIN_SHADER_SUPPORTED", "1") == "1";
		public static string Address = Env("STANDIN_ADDRESS", "local:" + Environment.ProcessId);
		public static ConnectionTesterStatus ConnectionStatus = Enum.Parse<ConnectionTesterStatus>(Env("STANDIN_CONNECTION", "PublicIPIsConnectable"));

		static string Env(string name, string fallback) { return Environment.GetEnvironmentVariable(name) ?? fallback; }

		public const float Step = 0.02f;
		public static int frameCount;
		public static float time, realtime, timeScale = 1f;
		public static int loadedLevel;
		public static bool quit;
		public static readonly List<string> log = new List<string>();
		public static List<string> screen = new List<string>();
		public static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		static int? pendingLevel;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static List<Behaviour> toAwake;

		internal class Invocation { public MonoBehaviour owner; public string name; public float time, repeat; }

		// Input for the next frame, and the input of this frame.
		internal static HashSet<string> buttons = new HashSet<string>(), nextButtons = new HashSet<string>(), held = new HashSet<string>();
		internal static HashSet<string> keys = new HashSet<string>(), nextKeys = new HashSet<string>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static Vector3 mousePosition;
		internal static Event nextEvent;
		internal static string nextClick;
		internal static Dictionary<int, string> nextSets = new Dictionary<int, string>();

		public static void RegisterLevel(int index, Action builder) { levels[index] = builder; }

		/// <summary>Empties the scene and every engine state, and loads level, as a new start does.</summary>
		public static void Start(int level)
		{
			foreach (var g in objects)
			{
				g.destroyed = true;
				foreach (var c in g.components) c.destroyed = true;
			}
			objects.Clear(); pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); assets.Clear();
			log.Clear(); screen = new List<string>(); axes.Clear(); buttons.Clear(); held.Clear(); keys.Clear();
			nextButtons.Clear(); nextKeys.Clear(); nextSets.Clear(); nextEvent = null; nextClick = null;
			frameCount = 0; time = realtime = 0; timeScale = 1; quit = false; pendingLevel = null;
			Terrain.activeTerrain = null;
			GUI.focused = string.Empty;
			PlayerPrefs.Reload();
			Network.Reset();
			LoadLevelNow(level, false);
		}

		// The host's input, applied in the next frame.
		public static void Click(string text) { nextClick = text; }
		public static void Set(int control, string value) { nextSets[control] = value; }
		public static void Key(KeyCode key, bool down)
		{
			nextEvent = new Event { keyCode = key, type = down ? EventType.KeyDown : EventType.KeyUp };
			if (down) nextKeys.Add(key.ToString().ToLowerInvariant());
		}
		public static void Button(string name) { nextButtons.Add(name); }
		public static void Hold(string name, bool down) { if (down && held.Add(name)) nextButtons.Add(name); else if (!down) held.Remove(name); }
		public static void Axis(string name, float value) { axes[name] = value; }
		public static void Mouse(float x, float y) { mousePosition = new Vector3(x, y, 0); }

		public static void Frames(int n) { for (int i = 0; i < n && !quit; i++) Frame(); }

		public static void Frame()
		{
			frameCount++;
			buttons = nextButtons; nextButtons = new HashSet<string>();
			keys = nextKeys; nextKeys = new HashSet<string>();
			foreach (var b in Behaviours().Where(b => !b.started && b.enabled && b.awoken).ToList())
			{
				b.started = true;
				Dispatch(b, "Start", null, false);
			}
			Network.Pump();
			// FixedUpdate runs exactly once per frame, and time advances by a fixed Step. Unity
			// runs FixedUpdate zero or more times per frame, depending on the real frame time.
			foreach (var b in Running()) Dispatch(b, "FixedUpdate", null, false);
			Physics.Simulate();
			// No LateUpdate message is sent anywhere in this frame, unlike Unity, which calls
			// LateUpdate after Update and the coroutines.
			foreach (var b in Running()) Dispatch(b, "Update", null, false);
			foreach (var c in coroutines.ToList())
				if (!c.done && Ready(c)) Resume(c);
			coroutines.RemoveAll(c => c.done);
			foreach (var i in invokes.OrderBy(i => i.time).ToList())
			{
				if (i.time > time || !invokes.Contains(i)) continue;
				if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
				if (i.owner && i.owner.gameObject.active) Dispatch(i.owner, i.name, null, false);
			}
			GUI.BeginPass(nextEvent, nextClick, nextSets);
			nextEvent = null; nextClick = null; nextSets = new Dictionary<int, string>();
			// OnGUI is called once per frame here. Unity calls it several times per frame, once
			// for each GUI event such as layout, repaint and input.
			foreach (var b in Running()) { GUI.changed = false; Dispatch(b, "OnGUI", null, false); }
			GUI.DrawWindows();
			screen = GUI.EndPass();
			DestroyPending();
			if (pendingLevel.HasValue)
			{
				int level = pendingLevel.Value;
				pendingLevel = null;
				LoadLevelNow(level, true);
			}
			time += Step * timeScale;
			realtime += Step;
		}

		internal static void LoadLevel(int level) { pendingLevel = level; }

		static void LoadLevelNow(int level, bool sendLoaded)
		{
			foreach (var g in SceneObjects().Where(g => !g.keepOnLoad && g.transform.parent == null).ToList())
				Object.Destroy(g);
			DestroyPending();
			loadedLevel = level;
			toAwake = new List<Behaviour>();
			levels[level]();
			int k = 0;
			foreach (var v in SceneObjects().SelectMany(g => g.components).OfType<NetworkView>().Where(v => v.id.id == 0).ToList())
				v.id.id = (level + 1) * 1000 + ++k;
			var wake = toAwake;
			toAwake = null;
			foreach (var b in wake.Where(b => b.gameObject.active && !b.gameObject.isPrefab)) Awake(b);
			if (sendLoaded)
				foreach (var b in Behaviours().ToList()) Dispatch(b, "OnLevelWasLoaded", level, true);
		}

		/// <summary>Makes a prefab: an object outside the scene that Instantiate clones.</summary>
		public static GameObject Prefab(string name)
		{
			var g = new GameObject(name);
			g.prefab = true;
			return g;
		}

		/// <summary>Sends the message to every behaviour of every scene object.</summary>
		public static void SendToAll(string message, object value = null, bool hasArg = false)
		{
			foreach (var b in Behaviours().ToList()) Dispatch(b, message, value, hasArg);
		}

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(g => !g.destroyed && !g.isPrefab); }

		internal static IEnumerable<MonoBehaviour> Behaviours()
		{
			return SceneObjects().Where(g => g.active).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => !b.destroyed);
		}
		static List<MonoBehaviour> Running() { return Behaviours().Where(b => b.started && b.enabled).ToList(); }

		internal static string PathOf(GameObject g)
		{
			return g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;
		}

		internal static Type FindType(string name)
		{
			return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name) ?? a.GetType("UnityEngine." + name)).First(t => t != null);
		}

		internal static void Awake(Component c)
		{
			var b = c as Behaviour;
			if (b == null || b.awoken) return;
			if (toAwake != null) { toAwake.Add(b); return; }
			b.awoken = true;
			if (b is MonoBehaviour) Dispatch((MonoBehaviour)b, "Awake", null, false);
		}

		/// <summary>Awakes the behaviours of an object that has become active (and of its active children).</summary>
		internal static void Activate(GameObject g, bool children = true)
		{
			var targets = children ? g.transform.SelfAndDescendants().Select(t => t.gameObject) : new[] { g };
			foreach (var o in targets.Where(o => o.active && !o.isPrefab).ToList())
				foreach (var c in o.components.ToList()) Awake(c);
		}

		static void DestroyPending()
		{
			while (pendingDestroy.Count > 0)
			{
				var list = pendingDestroy.ToList();
				pendingDestroy.Clear();
				foreach (var o in list)
				{
					if (o.destroyed) continue;
					if (o is GameObject g)
					{
						foreach (var t in g.transform.SelfAndDescendants().ToList())
						{
							t.gameObject.destroyed = true;
							foreach (var c in t.gameObject.components) c.destroyed = true;
						}
						g.transform.parent?.children.Remove(g.transform);
					}
					else if (o is Component c && !(o is Transform))
					{
						c.destroyed = true;
						c.gameObject.components.Remove(c);
					}
					else if (!(o is Component)) o.destroyed = true;
				}
			}
			objects.RemoveAll(x => x.destroyed);
			coroutines.RemoveAll(c => c.owner.destroyed);
			invokes.RemoveAll(i => i.owner.destroyed);
		}

		// Messages: the most-derived method of that name, public or not, with no argument or one that fits.
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

		static MethodInfo[] Methods(Type type, string name)
		{
			if (methodCache.TryGetValue((type, name), out var found)) return found;
			found = new MethodInfo[0];
			for (var t = type; t != null && t != typeof(MonoBehaviour) && found.Length == 0; t = t.BaseType)
				found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(m => m.Name == name && !m.IsAbstract && m.GetParameters().Length <= 1).ToArray();
			return methodCache[(type, name)] = found;
		}

		static bool Fits(MethodInfo m, object value, bool hasArg, out object[] args)
		{
			var ps = m.GetParameters();
			args = new object[ps.Length];
			if (ps.Length == 0) return true;
			if (!hasArg) return false;
			Type p = ps[0].ParameterType;
			if (value == null ? !p.IsValueType : p.IsInstanceOfType(value)) { args[0] = value; return true; }
			if (value is IConvertible && p.IsPrimitive) { args[0] = Convert.ChangeType(value, p); return true; }
			return false;
		}

		static MethodInfo Pick(Type type, string name, object value, bool hasArg, out object[] args)
		{
			args = null;
			var ms = Methods(type, name);
			foreach (var m in ms.OrderByDescending(m => m.GetParameters().Length))
				if (Fits(m, value, hasArg, out args)) return m;
			return null;
		}

		/// <summary>Calls the method, if b has one that fits; an exception is logged, as the engine does.</summary>
		static bool TryCall(MonoBehaviour b, string name, object value, bool hasArg, out object result)
		{
			result = null;
			var m = Pick(b.GetType(), name, value, hasArg, out var args);
			if (m == null) return false;
			try { result = m.Invoke(b, args); }
			catch (TargetInvocationException e) { LogException(e.InnerException); }
			return true;
		}

		internal static object Call(MonoBehaviour b, string name, object value, bool hasArg)
		{
			TryCall(b, name, value, hasArg, out object result);
			return result;
		}

		internal static bool Dispatch(MonoBehaviour b, string name, object value, bool hasArg)
		{
			if (!TryCall(b, name, value, hasArg, out object result)) return false;
			if (result is IEnumerator routine) StartCoroutine(b, routine, null);
			return true;
		}

		internal static bool Send(IEnumerable<GameObject> targets, string name, object value)
		{
			bool received = false;
			foreach (var g in targets.Where(g => g.active).ToList())
				foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => !b.destroyed).ToList())
					received |= Dispatch(b, name, value, true);
			return received;
		}

		internal static void LogException(Exception e)
		{
			var frame = new System.Diagnostics.StackTrace(e).GetFrames().FirstOrDefault()?.GetMethod();
			Debug.LogError(e.GetType().Name + ": " + e.Message + (frame == null ? "" : " (at " + frame.DeclaringType?.Name + "." + frame.Name + ")"));
		}

		// Coroutines: run at once up to their first yield, then after Update in the frames they wait for.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			var c = new Coroutine { owner = owner, methodName = name };
			c.stack.Push(routine);
			coroutines.Add(c);
			Resume(c);
			return c;
		}

		static bool Ready(Coroutine c)
		{
			if (c.owner.destroyed) { c.done = true; return false; }
			if (frameCount < c.resumeFrame || time < c.resumeTime) return false;
			if (c.waitFor is Coroutine other) return other.done;
			if (c.waitFor is WWW www) return www.isDone;
			return true;
		}

		static void Resume(Coroutine c)
		{
			c.waitFor = null;
			while (c.stack.Count > 0)
			{
				var e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception ex) { LogException(ex); more = false; c.stack.Clear(); }
				if (!more) { if (c.stack.Count > 0) c.stack.Pop(); continue; }
				object y = e.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				// Apart from WaitForSeconds, any other yielded value, such as WaitForEndOfFrame or
				// WaitForFixedUpdate, just waits for the next frame's pass after Update. Unity
				// resumes those at the end of the frame or after FixedUpdate.
				if (y is WaitForSeconds w) c.resumeTime = time + w.seconds;
				else c.waitFor = y;
				c.resumeFrame = frameCount + 1;
				return;
			}
			c.done = true;
		}

		// Instantiate: clones a game object with its children and components.
		internal static GameObject Clone(GameObject source)
		{
			var map = new Dictionary<Object, Object>();
			var clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			return clone;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(source.name) { layer = source.layer, tag = source.tag, isActive = source.isActive };
			map[source] = g;
			map[source.transform] = g.transform;
			g.transform.localPosition = source.transform.localPosition;
			g.transform.localRotation = source.transform.localRotation;
			g.transform.localScale = source.transform.localScale;
			if (parent != null) { parent.children.Add(g.transform); SetParentField(g.transform, parent); }
			foreach (var c in source.components.Where(c => !(c is Transform) && !c.destroyed))
			{
				var copy = (Component)Activator.CreateInstance(c.GetType());
				copy.gameObject = g;
				g.components.Add(copy);
				map[c] = copy;
			}
			foreach (var child in source.transform.children.ToList()) CloneTree(child.gameObject, g.transform, map);
			return g;
		}

		static readonly FieldInfo parentField = typeof(Transform).GetField("parentTransform", BindingFlags.Instance | BindingFlags.NonPublic);
		static void SetParentField(Transform t, Transform parent) { parentField.SetValue(t, parent); }

		/// <summary>The fields of type and its bases up to stop that the engine serializes.</summary>
		static IEnumerable<FieldInfo> SerializedFields(Type type, Type stop)
		{
			for (var t = type; t != stop; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if ((f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && !f.IsNotSerialized && Serialized(f.FieldType)) yield return f;
		}

		/// <summary>Copies the fields the engine would serialize, pointing references into the clone.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			foreach (var f in SerializedFields(from.GetType(), typeof(Component))) f.SetValue(to, Remap(f.GetValue(from), map));
		}

		/// <summary>A script in a scene has its serialized strings and arrays empty, never null.</summary>
		internal static void Deserialized(Component c)
		{
			// Only null strings and arrays are filled in. A null field of a serializable class or
			// a List stays null, while Unity's serializer gives a scene script an empty instance
			// for these.
			foreach (var f in SerializedFields(c.GetType(), typeof(MonoBehaviour)).Where(f => f.GetValue(c) == null))
			{
				if (f.FieldType == typeof(string)) f.SetValue(c, string.Empty);
				else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			}
		}

		static bool Serialized(Type t)
		{
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			return t.IsSerializable && t.Namespace != "System.Collections" && t != typeof(UnityScript.Lang.Array) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object Remap(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (value is Array a)
			{
				var copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			// Any other value is copied by reference, so a clone shares instances of serializable
			// classes and Lists with its source. Unity's Instantiate gives the clone its own deep
			// copies.
			return value;
		}
	}
}
