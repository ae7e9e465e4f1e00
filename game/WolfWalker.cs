using UnityEngine;
using System.Collections;

/// <summary>
/// The player's wolf: set up from the stored choices (a loaded game's through LoadSaveGame's
/// SAVED_ keys), and moved by the player's input while enabled; moving spends energy (less with a
/// stamina bonus), standing still gives it back. Biting a carcass under the cursor and within its
/// zone's range eats from it until the wolf moves; biting a creature's zone hurts the creature
/// while the button is held and it stays in range, and a kill counts in the player's stats.
/// </summary>
public class WolfWalker:MonoBehaviour {
	public static WolfWalker singleton;
	public GameObject mate;
	public float initialBiteDamage = 10;
	public float sustainedDamagePerSecond = 5;
	public float gallopSpeed = 10;
	public float turnSpeed = 90; // degrees per second at rotation scale 1
	public float eatRate = 10; // food taken per second, and health given per second at full health
	public float energyPerMetre = 0.005f; // spent with no stamina bonus
	public float restPerSecond = 0.025f; // regained while standing still
	GameObject eating;
	ActionZone biting;
	ArrayList elkHunted = new ArrayList();

	/// <summary>
	/// Another player's wolf in a networked game is moved by its owner: only the local wolf takes
	/// the input and the camera.
	/// </summary>
	public void Awake() {
		if (!networkView.isMine) {
			enabled = false;
			((WolfCamera)GetComponent(typeof(WolfCamera))).enabled = false;
			return;
		}
		singleton = this;
	}

	public void Start() {
		SetupWolf();
		SetStatBonuses();
		((OptionsMenu)FindObjectOfType(typeof(OptionsMenu))).SetWolfWalker(this);
		if (NetworkController.main.doNetworking)
			networkView.RPC("SetWolfName", RPCMode.OthersBuffered, ((PlayerNameDisplay)GetComponent(typeof(PlayerNameDisplay))).wolfName);
	}

	/// <summary>
	/// The other players' runs show this wolf's name over it.
	/// </summary>
	[RPC]
	public void SetWolfName(string wolfName) {
		((PlayerNameDisplay)GetComponent(typeof(PlayerNameDisplay))).wolfName = wolfName;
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
		Physiology phys = (Physiology)GetComponent(typeof(Physiology));
		float moved = Mathf.Abs(Input.GetAxis("Vertical")) * gallopSpeed * Time.deltaTime;
		phys.energy = Mathf.Clamp01(phys.energy + (moved > 0 ? -energyPerMetre * moved * phys.staminaEnergyModifier : restPerSecond * Time.deltaTime));

		ActionZone zone = Cursor3D.singleton.activeActionZone;
		if (Input.GetButtonDown("Bite") && zone && zone.actionIsAvailable("Eat") && InReach(zone)) {
			zone.SendMessage("OnBitten", transform);
			eating = zone.gameObject;
		}
		if (Input.GetButtonDown("Bite") && zone && zone.actionIsAvailable("Bite") && zone.canTakeDamage && zone.target && InReach(zone)) {
			biting = zone;
			Bite(initialBiteDamage);
		}
		else if (biting && Input.GetButton("Bite") && InReach(biting))
			Bite(sustainedDamagePerSecond * Time.deltaTime);
		else
			biting = null;
		if (eating && Input.GetAxis("Vertical") == 0)
			eating.SendMessage("EatAndCreditPhysiology", new object[] { eatRate, gameObject, eatRate });
		else
			eating = null;
	}

	bool InReach(ActionZone zone) {
		return (zone.transform.position - transform.position).magnitude <= zone.maxRange;
	}

	/// <summary>
	/// Hurts the bitten zone's creature. Each elk bitten counts as a hunt; a creature brought to 0
	/// counts by its kind (a grizzly as chased away), and a killed elk gives way to a carcass.
	/// </summary>
	void Bite(float damage) {
		Physiology prey = (Physiology)biting.target.GetComponentInChildren(typeof(Physiology));
		if (!prey || prey.health <= 0)
			return;
		SaveGameFacade.WolfStats stats = MissionFSM.main.GetPlayerStats();
		if (prey.creatureType == CreatureType.Elk && !elkHunted.Contains(prey)) {
			elkHunted.Add(prey);
			stats.elkHunts++;
		}
		prey.Damage(damage);
		if (prey.health > 0)
			return;
		biting = null;
		if (prey.creatureType == CreatureType.Elk) {
			if (prey.sex == Sex.Female) stats.cowElkKilled++;
			else stats.bullElkKilled++;
			MissionFSM.main.PlaceCarcass(prey.transform.position, ((Carcass)MissionFSM.main.carcassPrefab.GetComponentInChildren(typeof(Carcass))).maxFoodPoints);
			Destroy(prey.gameObject);
		}
		else if (prey.creatureType == CreatureType.Coyote) stats.coyotesKilled++;
		else if (prey.creatureType == CreatureType.Hare) stats.haresKilled++;
		else if (prey.creatureType == CreatureType.Bear) stats.grizzliesChasedAway++;
	}

	public void Teleport(Transform target) {
		transform.position = target.position;
		transform.rotation = target.rotation;
	}
}
