using UnityEngine;

/// <summary>
/// The player's camera: the main camera follows the wolf from behind. The "Scent" button toggles
/// the scent view and its "Scent Camera".
/// </summary>
public class WolfCamera:MonoBehaviour {
	public static bool scentToggle;
	public float distance = 8;
	public float height = 3;
	GameObject scentCam;
	bool atStart = true;

	public void Start() {
		// The main camera's child, found even when an earlier wolf has put it away.
		scentCam = Camera.main.transform.Find("Scent Camera").gameObject;
		scentToggle = false;
		scentCam.active = false;
	}

	/// <summary>
	/// True until the camera follows the wolf.
	/// </summary>
	public bool CameraAtStart() {
		return atStart;
	}

	public void Update() {
		if (Input.GetButtonDown("Scent")) {
			scentToggle = !scentToggle;
			scentCam.active = scentToggle;
		}
		Transform cam = Camera.main.transform;
		cam.position = transform.position - transform.forward * distance + Vector3.up * height;
		cam.LookAt(transform.position + Vector3.up);
		atStart = false;
	}
}
