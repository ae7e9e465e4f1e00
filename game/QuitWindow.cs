using UnityEngine;

/// <summary>
/// Asks whether to quit: Quit ends the game, Go Back closes the window. While open it holds the
/// options menu as its child window.
/// </summary>
public class QuitWindow:MonoBehaviour {
	public GUISkin guiSkin;
	public bool doGUIStuff = false;
	Rect windowRect = new Rect(387, 309, 250, 150);

	public void OnGUI() {
		if (doGUIStuff) {
			GUI.skin = guiSkin;
			windowRect = GUI.Window(36, windowRect, WindowFunction, "Quit Game");
			((OptionsMenu)GetComponent(typeof(OptionsMenu))).childOpen = true;
		}
	}

	public void WindowFunction(int windowID) {
		GUILayout.Label("Do you really want to quit?");
		if (GUILayout.Button("Quit"))
			Application.Quit();
		if (GUILayout.Button("Go Back")) {
			doGUIStuff = false;
			((OptionsMenu)GetComponent(typeof(OptionsMenu))).childOpen = false;
		}
	}
}
