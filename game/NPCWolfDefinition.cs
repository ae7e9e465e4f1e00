using UnityEngine;

/// <summary>
/// A stranger wolf of a pack.
/// </summary>
public class NPCWolfDefinition:MonoBehaviour {
	public bool isDead = false;
}
