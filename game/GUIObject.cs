using UnityEngine;

/// <summary>
/// Shows or hides the GUIText and GUITexture on its object.
/// </summary>
public class GUIObject:MonoBehaviour {
	bool shown = true;

	public bool visible {
		get { return shown; }
		set {
			shown = value;
			if (guiText) guiText.enabled = value;
			GUITexture texture = (GUITexture)GetComponent(typeof(GUITexture));
			if (texture) texture.enabled = value;
		}
	}
}
