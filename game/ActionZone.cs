using UnityEngine;

//you can add multiple Action Zones to one gameObject
public class ActionZone:MonoBehaviour {

	public string[] actions = new string[] {"Bite", "Greet"}; //the types of actions that this ActionZone supports
	public Texture2D hoverIcon; //the icon that will appear when the player hovers over this ActionZone
	public bool     showMenu; //whether or not this ActionZone has a NaturalActionMenu
	public string   zoneName; //a unique displayable identifier to be sent to the server
	public GameObject target; //if the ActionZone exists by itself on the Scenery layer, this will define its location; otherwise, gameObject is considered its location
	public float    maxRange = 5; //how far away the player can be in order to perform the ActionZone's actions
	public bool     useBiteColliderForRange = true; //whether the creature should use the collider on the carnivore's bite or its root object when calculating action ranges
	public bool 	activeAtStart = true; //whether the ActionZone is active at the Start of gameplay -- no need for MissionFSM.GrantActionZone in most cases
	public bool 	canTakeDamage = true;
	public bool 	destroyOnCreatureDeath = true; //should this ActionZone be destroyed upon death of its linked creature, if there is one?  Useful for Deer and other creatures to provide Allo info
	
	public void Start() {
		// The rest of Start still runs after deactivation, so zones that start inactive also get
		// their name and layer.
		if (!activeAtStart)
			gameObject.active = false;
		
		if (this.zoneName == string.Empty) { //if the zone's name is not provided, set to name of gameobject 
			this.zoneName = gameObject.name;
			Debug.Log(gameObject.name + "'s ActionZone does not have a zone name; using gameObject.name instead.");
		}
		
		gameObject.layer = Layers.actionZones;
	}
	
	/// <summary>
	/// Exact, case-sensitive match against the actions list; an empty list offers nothing.
	/// </summary>
	public bool actionIsAvailable(string act) {
		for (int i = 0; i < actions.Length; i++)
			if (act == actions[i])
				return true;
		return false;
	}
	
	public Texture2D getIcon() {
		return hoverIcon;
	}
	
	/// <summary>
	/// Both this component and the object's collider go, so the zone can no longer be hovered or
	/// hit.
	/// </summary>
	public void OnObjectInaccessible() {
		Destroy(this);
		Destroy(collider);
	}
	
	public void Death() {
		if (destroyOnCreatureDeath) {
			Destroy(this);
			Destroy(collider);
		}
	}
	
	public float getLifebarValue() {
		// A target with Physiology takes precedence, then a Carcass on this object; anything else
		// reads as an empty bar.
		Physiology physio = target ? (Physiology) target.GetComponentInChildren(typeof(Physiology)) : null;
		if(physio)
			return physio.getHealthFraction();
		else if(GetComponent(typeof(Carcass)))
			return ((Carcass) GetComponent(typeof(Carcass))).getLifebarValue();
		else return 0;
	}
	
	/// <summary>
	/// The hotpoint sits 1.5 units above a separate target, or 1 unit above the zone itself.
	/// </summary>
	public Vector3 getUIHotpoint() {
		if (target) {
			return target.transform.position + Vector3.up * 1.5f;
		}
		else {
			return transform.position + Vector3.up;
		}
	}
}
