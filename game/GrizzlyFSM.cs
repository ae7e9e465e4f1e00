using UnityEngine;

/// <summary>
/// A grizzly's behaviour script: SteeringFleeEnemies finds it by type, and it remembers the threat last
/// detected.
/// </summary>
public class GrizzlyFSM:MonoBehaviour {
	public Transform threat;

	public void OnEnemyDetected(Transform enemy) {
		threat = enemy;
	}
}
