/*
 * Collects every SteeringBase on this GameObject at Start, for a subclass's Calculate to merge
 * into one force.
 */
using UnityEngine;
using System.Collections;

public abstract class SteeringForceBase : MonoBehaviour {
	public abstract Vector3 Calculate();
	
	protected ArrayList behaviors = new ArrayList();
	public void Start() {
		behaviors = ArrayList.Adapter(gameObject.GetComponents(typeof(SteeringBase)));
	}
}
