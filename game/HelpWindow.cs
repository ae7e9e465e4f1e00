using UnityEngine;

/// <summary>
/// The interface help text in a window, closed by its button. The keyboard legend's More Help
/// opens it and leaves the legend's lock and hidden HUD in place, so outside the options menu
/// closing it closes the legend's way.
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
		if (GUILayout.Button("Close")) {
			doGUIStuff = false;
			KeyboardLegendWindow legend = (KeyboardLegendWindow)GetComponent(typeof(KeyboardLegendWindow));
			if (!((OptionsMenu)GetComponent(typeof(OptionsMenu))).doGUIStuff) {
				legend.doGUIStuff = true;
				legend.ToggleGUI();
			}
		}
	}
}
