using UnityEngine;

/// <summary>
/// The player's steering sensitivity: the scale of the wolf's turning, stored as "Steering Scale".
/// </summary>
public class PlayerControlState:MonoBehaviour {
	public float rotationScale = 1;
	public float defaultRotationScale = 1;
	public float minRotationScale = 0.25f;
	public float maxRotationScale = 3;

	public void Start() {
		rotationScale = PlayerPrefs.GetFloat("Steering Scale", defaultRotationScale);
	}

	public float GetDefaultRotationScale() {
		return defaultRotationScale;
	}

	public float GetMinRotationScale() {
		return minRotationScale;
	}

	public float GetMaxRotationScale() {
		return maxRotationScale;
	}

	public void SetRotationScale(float scale) {
		rotationScale = scale;
	}
}
