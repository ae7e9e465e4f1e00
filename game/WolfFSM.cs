using UnityEngine;

/// <summary>
/// A wolf's behaviour script: SteeringFleeEnemies finds it by type, and it remembers the threat last
/// detected. A mate steers toward the player it is set to, from its start the player's wolf of the
/// run that owns it.
/// </summary>
public class WolfFSM:MonoBehaviour {
	public Transform threat;

	public void Start() {
		if (WolfWalker.singleton && networkView.isMine)
			SetMate(WolfWalker.singleton.transform);
	}

	public void OnEnemyDetected(Transform enemy) {
		threat = enemy;
	}

	public void SetMate(Transform player) {
		Component[] targets = GetComponents(typeof(SteeringSeek));
		for (int i = 0; i < targets.Length; i++)
			((SteeringSeek)targets[i]).SetTarget(player);
	}
}
