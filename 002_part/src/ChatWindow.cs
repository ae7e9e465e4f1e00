using UnityEngine;
using System.Collections;

/// <summary>
/// The multiplayer chat log: the lines the game prints, under the game's name. It shows in
/// networked games.
/// </summary>
public class ChatWindow:MonoBehaviour {
	public static bool chatActive = false;
	public static ChatWindow main;
	public GUISkin guiSkin;
	public bool doGUIStuff = false;
	public int maxLines = 8;
	Rect windowRect = new Rect(10, 10, 400, 200);
	string gameName = "Chat";
	ArrayList lines = new ArrayList();

	public void Awake() {
		main = this;
	}

	public void Start() {
		doGUIStuff = NetworkController.main.doNetworking;
	}

	public void println(string line) {
		lines.Add(line);
		if (lines.Count > maxLines)
			lines.RemoveAt(0);
	}

	public void SetGameName(string name) {
		gameName = name;
	}

	public void OnGUI() {
		if (doGUIStuff) {
			GUI.skin = guiSkin;
			windowRect = GUI.Window(12, windowRect, WindowFunction, gameName);
		}
	}

	public void WindowFunction(int windowID) {
		for (int i = 0; i < lines.Count; i++)
			GUILayout.Label((string)lines[i], "small_text");
	}
}
