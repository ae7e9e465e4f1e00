/*
 * Shows the credits text in a GUI window while doGUIStuff is set, and its Close button clears that
 * flag so OnGUI stops drawing the window.
 */
using UnityEngine;

/// <summary>
/// The credits text in a window, closed by its button.
/// </summary>
public class CreditsWindow:MonoBehaviour {
	public GUISkin guiSkin;
	public bool doGUIStuff = false;
	public string creditsText = "Made by the game's development team, with thanks to the wildlife biologists who advised it.";
	Rect windowRect = new Rect(262, 234, 500, 300);

	public void OnGUI() {
		if (doGUIStuff) {
			GUI.skin = guiSkin;
			// The returned rect is stored so any position change the GUI system makes to the
			// window is kept between passes.
			windowRect = GUI.Window(35, windowRect, WindowFunction, "Credits");
		}
	}

	public void WindowFunction(int windowID) {
		GUILayout.Label(creditsText, "small_text");
		if (GUILayout.Button("Close"))
			doGUIStuff = false;
	}
}
