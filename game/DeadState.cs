using UnityEngine;

/// <summary>
/// Marks its creature as dying once the creature's Death arrives.
/// </summary>
public class DeadState:MonoBehaviour {
	bool dying = false;

	public void Death() {
		dying = true;
	}

	public bool IsDying() {
		return dying;
	}
}
