using UnityEngine;

/// <summary>
/// The compass follows the tracked wolf, and its mate marker points at the registered mate. Its
/// cameras show with the HUD.
/// </summary>
public class CompassController:MonoBehaviour {
	public static CompassController main;
	public GameObject[] compassCams;
	public Transform mateMarker;
	GameObject tracked;
	Transform mate;

	public void Awake() {
		main = this;
	}

	public void ShowHideCompassCams(bool show) {
		for (int i = 0; i < compassCams.Length; i++)
			compassCams[i].active = show;
	}

	public void RegisterMate(Transform mateTransform) {
		mate = mateTransform;
	}

	public void SetTrackByObject(GameObject trackObject) {
		tracked = trackObject;
	}

	public void Update() {
		if (tracked)
			transform.position = tracked.transform.position;
		if (mate && mateMarker)
			mateMarker.LookAt(mate.position);
	}
}
