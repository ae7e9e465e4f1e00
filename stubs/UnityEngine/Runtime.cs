// Stand-in for the engine's services (UnityEngine): time, log, application and levels, screen,
// input, preferences, resources, and the plain assets and components the project uses (textures,
// audio, animation, renderers, particles, lights, cameras, HUD elements, quality settings).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get { return Engine.time; } }
		public static float deltaTime { get { return Engine.Step * Engine.timeScale; } }
		public static float fixedDeltaTime { get { return Engine.Step; } }
		public static float realtimeSinceStartup { get { return Engine.realtime; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.log.Add(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Engine.log.Add("ERROR: " + message); }
		/// <summary>
		/// Draws nothing in this stub, unlike the engine, which shows the line in the editor's
		/// scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, LinuxPlayer }

	public static class Application
	{
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static bool isEditor { get { return Engine.IsEditor; } }
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static bool runInBackground;
		/// <summary>Loads at the end of this frame.</summary>
		public static void LoadLevel(int index) { Engine.LoadLevel(index); }
		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit");
			Network.Close();
			Engine.quit = true;
		}
		/// <summary>Nothing is rendered, so the screenshot is a blank 1x1 PNG.</summary>
		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg=="));
		}
	}

	public static class Screen
	{
		public static int width { get { return Engine.ScreenWidth; } }
		public static int height { get { return Engine.ScreenHeight; } }
		public static bool lockCursor;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

	public static class Input
	{
		public static bool GetButtonDown(string buttonName) { return Engine.buttons.Contains(buttonName); }
		/// <summary>A host's button press is down and up in the same frame; a held one is down until it is let go.</summary>
		public static bool GetButtonUp(string buttonName) { return Engine.buttons.Contains(buttonName) && !Engine.held.Contains(buttonName); }
		public static bool GetButton(string buttonName) { return Engine.buttons.Contains(buttonName) || Engine.held.Contains(buttonName); }
		public static bool GetKeyDown(string name) { return Engine.keys.Contains(name); }
		public static float GetAxis(string axisName) { return Engine.axes.TryGetValue(axisName, out float v) ? v : 0; }
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
	}

	/// <summary>Kept in a file in the stand-in's data folder, so they survive a run.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string FilePath { get { return Path.Combine(Engine.DataFolder, "playerprefs.txt"); } }

		internal static void Reload() { prefs = null; }

		static Dictionary<string, object> All()
		{
			if (prefs != null) return prefs;
			prefs = new Dictionary<string, object>();
			if (File.Exists(FilePath))
				foreach (var line in File.ReadAllLines(FilePath))
				{
					var p = line.Split('\t');
					if (p.Length < 3) continue;
					string v = string.Join("\t", p.Skip(2));
					prefs[p[1]] = p[0] == "int" ? int.Parse(v, CultureInfo.InvariantCulture) : p[0] == "float" ? float.Parse(v, CultureInfo.InvariantCulture) : (object)v;
				}
			return prefs;
		}

		static void Store(string key, object value)
		{
			// Every Set rewrites the whole file at once, where the engine holds changes until
			// PlayerPrefs.Save is called or the application quits.
			All()[key] = value;
			Directory.CreateDirectory(Engine.DataFolder);
			File.WriteAllLines(FilePath, prefs.Select(p => (p.Value is int ? "int" : p.Value is float ? "float" : "string") + "\t" + p.Key + "\t"
				+ Convert.ToString(p.Value, CultureInfo.InvariantCulture).Replace("\n", " ")));
		}

		public static int GetInt(string key, int defaultValue = 0) { return All().TryGetValue(key, out var v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { return All().TryGetValue(key, out var v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return All().TryGetValue(key, out var v) && v is string s ? s : defaultValue; }
		public static void SetInt(string key, int value) { Store(key, value); }
		public static void SetFloat(string key, float value) { Store(key, value); }
		public static void SetString(string key, string value) { Store(key, value); }
	}

	public static class Resources
	{
		/// <summary>The asset the host registered under path, else a blank placeholder texture.</summary>
		public static Object Load(string path)
		{
			// The engine returns null for a path it cannot find, so a null check after Load never
			// fires here.
			return Engine.assets.TryGetValue(path, out var asset) ? asset : new Texture2D { name = path };
		}
	}

	public class TextAsset : Object
	{
		public string text = string.Empty;
	}

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		/// <summary>Art is a blank placeholder: every pixel is white.</summary>
		public Color GetPixel(int x, int y) { return Color.white; }
	}

	public class Shader : Object
	{
		public bool isSupported { get { return Engine.ShaderSupported; } }
	}

	public class AssetBundle : Object
	{
		/// <summary>
		/// Always null here, unlike the engine, which returns the named asset of that type from the
		/// bundle.
		/// </summary>
		public Object Load(string name, Type type) { return null; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		Material own;
		/// <summary>Each renderer gets its own copy on first use, as in the engine.</summary>
		public Material material
		{
			get
			{
				if (own == null) own = new Material { name = sharedMaterial?.name ?? "Material", mainTexture = sharedMaterial?.mainTexture, color = sharedMaterial?.color ?? Color.white };
				return own;
			}
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class ParticleRenderer : Renderer { }

	public struct Particle
	{
		public Vector3 position;
		public float energy;
	}

	public class ParticleEmitter : Component
	{
		public float maxEnergy = 3;
		public bool emit = true;
		Particle[] live = new Particle[0];
		public Particle[] particles { get { return (Particle[])live.Clone(); } set { live = (Particle[])value.Clone(); } }
		public void ClearParticles() { live = new Particle[0]; }
		public void Emit(int count)
		{
			live = live.Concat(Enumerable.Repeat(new Particle { position = transform.position, energy = maxEnergy }, count)).ToArray();
		}
	}

	public enum WrapMode { Default, Once, Loop }

	public class AnimationClip : Object
	{
		public float length = 1;
	}

	public class AnimationState
	{
		public WrapMode wrapMode;
		public AnimationClip clip;
	}

	public class Animation : Behaviour
	{
		[SerializeField] Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationClip clip;
		public string playing;
		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { clip = clip }; }
		public AnimationState this[string name] { get { return states.TryGetValue(name, out var s) ? s : null; } }
		public bool Play(string animation)
		{
			if (!states.ContainsKey(animation)) return false;
			playing = animation;
			clip = states[animation].clip;
			return true;
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public AudioClip clip;
		public bool isPlaying;
		public void Play() { isPlaying = true; }
	}

	public enum LightShadows { None, Hard, Soft }
	public enum LightRenderMode { Auto, ForcePixel, ForceVertex }

	public class Light : Behaviour
	{
		public LightShadows shadows;
		public LightRenderMode renderMode;
	}

	/// <summary>A plain pinhole camera: projection only, nothing is rendered.</summary>
	public class Camera : Behaviour
	{
		public float farClipPlane = 1000;
		public float fieldOfView = 60;

		public static Camera main
		{
			get { return (Camera)Engine.SceneObjects().Where(g => g.active && g.tag == "MainCamera").Select(g => g.GetComponent(typeof(Camera))).FirstOrDefault(c => c && ((Camera)c).enabled); }
		}

		float Focal { get { return 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
			return new Vector3((local.x * Focal / (Aspect * z) + 1) / 2, (local.y * Focal / z + 1) / 2, local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			float x = (position.x / Screen.width * 2 - 1) * Aspect / Focal, y = (position.y / Screen.height * 2 - 1) / Focal;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
		}
	}

	/// <summary>On a camera, shows the GUIText and GUITexture elements.</summary>
	public class GUILayer : Behaviour { }

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
	}

	public class GUITexture : Behaviour
	{
		public Texture texture;
		public Color color = Color.grey;
		public Rect pixelInset;
	}

	public class Rigidbody : Component
	{
		public bool detectCollisions = true;
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good, Beautiful, Fantastic }

	public static class QualitySettings
	{
		/// <summary>
		/// Read once from the STANDIN_QUALITY environment variable, with Good when it is unset,
		/// rather than from project settings as in the engine; a name that is not a QualityLevel
		/// makes Enum.Parse throw when the class is first used.
		/// </summary>
		public static QualityLevel currentLevel = Enum.Parse<QualityLevel>(Environment.GetEnvironmentVariable("STANDIN_QUALITY") ?? "Good");
	}

	public static class SystemInfo
	{
		public static string graphicsDeviceName { get { return Engine.GraphicsDeviceName; } }
		public static string graphicsDeviceVendor { get { return Engine.GraphicsDeviceVendor; } }
		/// <summary>
		/// A fixed string here, unlike the engine, which reports the graphics API and driver
		/// version in use.
		/// </summary>
		public static string graphicsDeviceVersion { get { return "1.0"; } }
	}
}
