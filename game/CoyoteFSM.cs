using UnityEngine;

/// <summary>
/// A coyote's behaviour script: SteeringFleeEnemies finds it by type, and it remembers the threat last
/// detected.
/// </summary>
public class CoyoteFSM:MonoBehaviour {
	public Transform threat;

	public void OnEnemyDetected(Transform enemy) {
		threat = enemy;
	}
}
