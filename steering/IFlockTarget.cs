using UnityEngine;

/// <summary>
/// A steering behaviour that steers relative to one target transform.
/// </summary>
public interface IFlockTarget {
	void SetTarget(Transform target);
	Transform GetTarget();
}
