using UnityEngine;

/// <summary>
/// The compass dial turns with the heading of what it tracks.
/// </summary>
public class CompassRotate:MonoBehaviour {
	public static CompassRotate main;
	Transform tracked;

	public void Awake() {
		main = this;
	}

	public void SetTrackByObject(Transform trackTransform) {
		tracked = trackTransform;
	}

	public void Update() {
		if (tracked)
			transform.rotation = Quaternion.Euler(0, tracked.eulerAngles.y, 0);
	}
}
