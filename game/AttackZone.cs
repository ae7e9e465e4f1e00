using UnityEngine;
using UnityScript.Lang;

public class AttackZone:MonoBehaviour {

	public float damageOnEntrance = 5; //the initial blow exacted once a player lunges
	public float damagePerSecond = 3; //the periodic damage that the zone exacts after the initial hit
	public bool attacking = false; //is the zone damaging the player each second?
	bool wasAttacking;
	public Array threats;
	public Collider[] threatsEcho;
	public Transform ignoreChildrenOf;
	
	public void Awake() {
		threats = new Array();
	}

	/// <summary>
	/// Entries are not de-duplicated; OnTriggerExit removes only the first matching entry.
	/// </summary>
	public void OnTriggerEnter(Collider col) {
		//if the collider is in layers other than scape and obstacles, it's a great/black bear; else ignore it
		if (!(col.gameObject.layer == Layers.scape) && !(col.gameObject.layer == Layers.obstacles)) {
			threats.Add(col);
		}
	}

	public void Update() {
		if (attacking) {
			// Every threat inside when the attack begins takes the initial blow.
			float damage = wasAttacking?damagePerSecond*Time.deltaTime:damageOnEntrance;
			for (int i = 0; i < threats.length; i++) {
				// Colliders destroyed while inside stay in the list, so empty entries are skipped.
				Collider threat = threats[i] as Collider;
				if(threat)
					threat.gameObject.BroadcastMessage("Damage", damage, SendMessageOptions.DontRequireReceiver);
				wasAttacking = true;
			}
		}
		else wasAttacking = false;
		
		// Forced back on every frame, whatever the rigidbody was set to.
		if (rigidbody) rigidbody.detectCollisions = true; //always set this to true, even if absent in editing
	}

	public void OnTriggerExit(Collider col) {
		//if this collider is in the list, remove it
		for (int i = 0; i < threats.length; i++)
			if (threats[i] == col) {
				threats.RemoveAt(i);
				break;
			}
	}

	public bool isOverlapping(Collider col) {
		for (int i = 0; i < threats.length; i++)
			if (threats[i] == col)
				return true;
		return false;
	}
}
