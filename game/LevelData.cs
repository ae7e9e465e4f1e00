using UnityEngine;

/// <summary>
/// Level-wide settings: whether this card can draw the level in grayscale.
/// </summary>
public class LevelData:MonoBehaviour {
	public static bool grayscaleCapable = true;

	public static void SetGrayscaleCapable(bool capable) {
		grayscaleCapable = capable;
	}
}
