using UnityEngine;

/// <summary>
/// A hare's behaviour script: SteeringFleeEnemies finds it by type, and it remembers the threat last
/// detected.
/// </summary>
public class HareFSM:MonoBehaviour {
	public Transform threat;

	public void OnEnemyDetected(Transform enemy) {
		threat = enemy;
	}
}
