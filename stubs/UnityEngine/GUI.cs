// Stand-in for the engine's immediate-mode GUI (UnityEngine.GUI, GUILayout, GUISkin, GUIStyle,
// Event): it draws text instead of pixels. Each OnGUI pass adds lines to the frame's screen, and
// the host's input (a click by button text, a value for a numbered control, a key event) acts on
// the controls of the next pass.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public enum EventType { MouseDown, MouseUp, KeyDown = 4, KeyUp, Repaint = 7, Layout, Used = 12 }

	public class Event
	{
		public EventType type = EventType.Repaint;
		public KeyCode keyCode;
		/// <summary>
		/// Event.current is never null in this stub, because it starts as a Repaint event and
		/// BeginPass swaps in a new one when none is given; in Unity it is null outside OnGUI.
		/// </summary>
		public static Event current = new Event();
		public void Use() { type = EventType.Used; }
	}

	public class RectOffset
	{
		public int left, right, top, bottom;
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = string.Empty;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public GUIStyle() { }
		public GUIStyle(string name) { this.name = name; }
		/// <summary>A style by name from the current skin.</summary>
		public static implicit operator GUIStyle(string name) { return GUI.skin != null ? GUI.skin.GetStyle(name) : new GUIStyle(name); }
	}

	public class GUISkin : Object
	{
		public GUIStyle window = new GUIStyle("window");
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle GetStyle(string styleName)
		{
			if (styleName == "window") return window;
			return customStyles.FirstOrDefault(s => s != null && s.name == styleName) ?? new GUIStyle(styleName);
		}
	}

	public class GUILayoutOption { }

	public static class GUI
	{
		public delegate void WindowFunction(int id);
		/// <summary>
		/// This stays null until a script assigns a skin, and assigning null keeps it null; Unity
		/// replaces a null skin with its default one.
		/// </summary>
		public static GUISkin skin;
		public static Color color = Color.white;
		public static bool changed;

		static List<string> lines = new List<string>();
		static string indent = string.Empty, click;
		static int control;
		static string nextName;
		internal static string focused = string.Empty;
		static Dictionary<int, string> sets = new Dictionary<int, string>();
		static readonly List<(int, WindowFunction, string, GUISkin)> windows = new List<(int, WindowFunction, string, GUISkin)>();

		internal static void BeginPass(Event e, string clickText, Dictionary<int, string> values)
		{
			Event.current = e ?? new Event();
			lines = new List<string>();
			windows.Clear();
			indent = string.Empty;
			control = 0;
			click = clickText;
			sets = values;
		}

		/// <summary>The frame's lines, then the HUD elements that an active camera with a GUILayer shows.</summary>
		internal static List<string> EndPass()
		{
			if (click != null) Debug.Log("(nothing to click: " + click + ")");
			var shown = StandIn.Engine.SceneObjects().Where(g => g.active).ToList();
			if (!shown.Any(g => g.GetComponent<GUILayer>() is GUILayer l && l.enabled)) return lines;
			foreach (var g in shown)
			{
				if (g.GetComponent<GUIText>() is GUIText t && t.enabled && t.text != string.Empty) lines.Add("(hud) " + g.name + ": " + t.text.Replace("\n", " / "));
				if (g.GetComponent<GUITexture>() is GUITexture x && x.enabled && x.texture != null) lines.Add("(hud) " + g.name + ": [" + x.texture.name + "]");
			}
			return lines;
		}

		internal static void Line(string text)
		{
			foreach (string l in text.Split('\n')) lines.Add(indent + l);
		}

		internal static bool Clicked(string text)
		{
			if (click == null || click != text) return false;
			click = null;
			return true;
		}

		/// <summary>Numbers an input control, and gives the host's value for it this pass, if any: the control then has the keyboard.</summary>
		internal static string Value(out int number)
		{
			number = ++control;
			string name = nextName ?? string.Empty;
			nextName = null;
			if (!sets.TryGetValue(number, out string v)) return null;
			changed = true;
			focused = name;
			return v;
		}

		internal static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		/// <summary>As in the engine, the window's function runs after every script's OnGUI of the pass.</summary>
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			windows.Add((id, func, text, skin));
			return clientRect;
		}

		internal static void DrawWindows()
		{
			foreach (var (id, func, text, windowSkin) in windows)
			{
				Line("== " + text + " ==");
				indent = "  ";
				skin = windowSkin;
				changed = false;
				try { func(id); }
				catch (Exception e) { StandIn.Engine.LogException(e); }
				indent = string.Empty;
			}
			windows.Clear();
		}
		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { return Window(id, clientRect, func, text); }
		/// <summary>
		/// Both calls do nothing in this stub, and windows are only drawn in the order Window was
		/// called; in Unity they give a window focus or bring it to the front.
		/// </summary>
		public static void FocusWindow(int windowID) { }
		public static void BringWindowToFront(int windowID) { }
		public static void SetNextControlName(string name) { nextName = name; }
		public static void FocusControl(string name) { focused = name; }
		public static string GetNameOfFocusedControl() { return focused; }
		/// <summary>
		/// The position is ignored, and null or empty text adds no line; Unity draws the control
		/// inside the given rectangle.
		/// </summary>
		public static void Label(Rect position, string text) { if (!string.IsNullOrEmpty(text)) Line(text); }
		public static void Box(Rect position, string text) { if (!string.IsNullOrEmpty(text)) Line("[" + text + "]"); }
	}

	public static class GUILayout
	{
		/// <summary>
		/// The size given here is ignored, and the option carries no value.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxHeight(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

		/// <summary>
		/// Spacing, groups and areas do nothing in this stub, so Begin and End calls that do not
		/// match raise no error here, though Unity reports them.
		/// </summary>
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		/// <summary>
		/// The given position always comes back unchanged; in Unity it changes when the user
		/// scrolls.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(new Rect(), text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(new Rect(), text); }
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(new Rect(), text); }
		public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) { if (image != null) GUI.Line("[image " + image.name + "]"); }

		public static bool Button(string text, params GUILayoutOption[] options) { return Button(text, (GUIStyle)null, options); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			string state = style == null ? "" : style.name.Contains("disabled") ? " (disabled)" : style.name.Contains("selected") ? " (selected)" : "";
			GUI.Line("<" + text + ">" + state);
			return GUI.Clicked(text);
		}

		public static string TextField(string text, params GUILayoutOption[] options) { return TextField(text, int.MaxValue, options); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options)
		{
			string v = GUI.Value(out int n);
			if (v != null) text = v.Length > maxLength ? v.Substring(0, maxLength) : v;
			GUI.Line("#" + n + " field: " + text);
			return text;
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			string v = GUI.Value(out int n);
			if (v != null) value = bool.Parse(v);
			GUI.Line("#" + n + " [" + (value ? "x" : " ") + "] " + text);
			return value;
		}

		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return Slider(value, leftValue, rightValue); }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) { return Slider(value, leftValue, rightValue); }
		public static float VerticalSlider(float value, float topValue, float bottomValue, params GUILayoutOption[] options) { return Slider(value, topValue, bottomValue); }
		static float Slider(float value, float a, float b)
		{
			string v = GUI.Value(out int n);
			if (v != null) value = Mathf.Clamp(GUI.Number(v), Math.Min(a, b), Math.Max(a, b));
			GUI.Line("#" + n + " slider: " + value.ToString("0.##", CultureInfo.InvariantCulture) + " (" + a + ".." + b + ")");
			return value;
		}

		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return Bar(selected, texts); }
		public static int Toolbar(int selected, Texture[] images, GUIStyle style, params GUILayoutOption[] options) { return Bar(selected, images.Select(i => i == null ? "" : i.name).ToArray()); }
		static int Bar(int selected, string[] names)
		{
			string v = GUI.Value(out int n);
			if (v != null) selected = Mathf.Clamp(int.Parse(v), 0, names.Length - 1);
			GUI.Line("#" + n + " toolbar " + selected + ": " + string.Join(" | ", names));
			return selected;
		}
	}
}
