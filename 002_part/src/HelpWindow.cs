using UnityEngine;

/// <summary>
/// The interface help text in a window, closed by its button.
/// </summary>
public class HelpWindow:MonoBehaviour {
	public GUISkin guiSkin;
	public bool doGUIStuff = false;
	public string helpText = "Move with the arrow keys or W, A, S and D. Point at an animal or a carcass to see its name and condition. Press the Scent key to smell the trails around you, and Options for the game menu.";
	Rect windowRect = new Rect(212, 184, 600, 400);

	public void OnGUI() {
		if (doGUIStuff) {
			GUI.skin = guiSkin;
			windowRect = GUI.Window(34, windowRect, WindowFunction, "Interface Help");
		}
	}

	public void WindowFunction(int windowID) {
		GUILayout.Label(helpText, "small_text");
		if (GUILayout.Button("Close"))
			doGUIStuff = false;
	}
}
