using UnityEngine;

/// <summary>
/// Finds the action zone under the mouse: a ray from the main camera through the mouse position,
/// on the action-zone layer.
/// </summary>
public class Cursor3D:MonoBehaviour {
	public static Cursor3D singleton;
	public ActionZone activeActionZone;
	public float maxDistance = 500;

	public void Awake() {
		singleton = this;
	}

	public void Update() {
		activeActionZone = null;
		if (!Camera.main) return;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		if (Physics.Raycast(ray.origin, ray.direction, out hit, maxDistance, Layers.CreateInclusiveMask(Layers.actionZones)))
			activeActionZone = (ActionZone)hit.collider.GetComponent(typeof(ActionZone));
	}
}
