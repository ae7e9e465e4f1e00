using UnityEngine;

/// <summary>
/// The player's wolf: set up from the stored choices (a loaded game's through LoadSaveGame's
/// SAVED_ keys), and moved by the player's input while enabled. Biting a carcass under the cursor
/// and within its zone's range eats from it until the wolf moves.
/// </summary>
public class WolfWalker:MonoBehaviour {
	public static WolfWalker singleton;
	public GameObject mate;
	public float initialBiteDamage = 10;
	public float sustainedDamagePerSecond = 5;
	public float gallopSpeed = 10;
	public float turnSpeed = 90; // degrees per second at rotation scale 1
	public float eatRate = 10; // food taken per second, and health given per second at full health
	GameObject eating;

	public void Awake() {
		singleton = this;
	}

	public void Start() {
		SetupWolf();
		SetStatBonuses();
		((OptionsMenu)FindObjectOfType(typeof(OptionsMenu))).SetWolfWalker(this);
	}

	public void SetupWolf() {
		string wolfName = LoadSaveGame.StringPref("Wolf Name", string.Empty);
		Physiology phys = (Physiology)GetComponent(typeof(Physiology));
		phys.creatureType = CreatureType.Wolf;
		phys.creatureName = wolfName;
		phys.sex = (Sex)LoadSaveGame.IntPref("Wolf Sex", 0);
		((PlayerNameDisplay)GetComponent(typeof(PlayerNameDisplay))).wolfName = wolfName;
		((WolfMeters)FindObjectOfType(typeof(WolfMeters))).SetName(wolfName);
		WolfPelts pelts = (WolfPelts)GetComponentInChildren(typeof(WolfPelts));
		pelts.SetPeltTexture(LoadSaveGame.IntPref("Wolf Pelt Number", 0), transform);
		pelts.SetPeltColor(new Color(LoadSaveGame.FloatPref("Wolf Pelt R", 0.5f), LoadSaveGame.FloatPref("Wolf Pelt G", 0.5f), LoadSaveGame.FloatPref("Wolf Pelt B", 0.5f)), transform);
		float size = LoadSaveGame.FloatPref("Wolf Size", 1);
		transform.localScale = new Vector3(size, size, size);
	}

	/// <summary>
	/// Each stat runs from 0 to 1 with 0.5 as the baseline, and gives from 20% less to 20% more.
	/// </summary>
	public void SetStatBonuses() {
		gallopSpeed = 10 * (0.8f + 0.4f * LoadSaveGame.FloatPref("Wolf Speed", 0.5f));
		float strength = 0.8f + 0.4f * LoadSaveGame.FloatPref("Wolf Strength", 0.5f);
		initialBiteDamage = 10 * strength;
		sustainedDamagePerSecond = 5 * strength;
		// A lower modifier spends less energy: stamina 1 gives 0.8.
		((Physiology)GetComponent(typeof(Physiology))).staminaEnergyModifier = 1.2f - 0.4f * LoadSaveGame.FloatPref("Wolf Stamina", 0.5f);
	}

	public void Update() {
		float rotationScale = ((PlayerControlState)GetComponent(typeof(PlayerControlState))).rotationScale;
		transform.Rotate(new Vector3(0, Input.GetAxis("Horizontal") * turnSpeed * rotationScale * Time.deltaTime, 0));
		Vector3 pos = transform.position + transform.forward * Input.GetAxis("Vertical") * gallopSpeed * Time.deltaTime;
		if (Terrain.activeTerrain) pos.y = Terrain.activeTerrain.SampleHeight(pos);
		transform.position = pos;

		ActionZone zone = Cursor3D.singleton.activeActionZone;
		if (Input.GetButtonDown("Bite") && zone && zone.actionIsAvailable("Eat") && (zone.transform.position - transform.position).magnitude <= zone.maxRange) {
			zone.SendMessage("OnBitten", transform);
			eating = zone.gameObject;
		}
		if (eating && Input.GetAxis("Vertical") == 0)
			eating.SendMessage("EatAndCreditPhysiology", new object[] { eatRate, gameObject, eatRate });
		else
			eating = null;
	}

	public void Teleport(Transform target) {
		transform.position = target.position;
		transform.rotation = target.rotation;
	}
}
