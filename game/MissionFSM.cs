using UnityEngine;
using System.Collections;

/// <summary>
/// The mission controller: its state ("Explore", or "DefendCarcass" while scavengers come for the
/// player's carcass and bite the player within reach), the player's stats, the player's deaths and
/// respawns, carcasses and the mate.
/// </summary>
public class MissionFSM:MonoBehaviour {
	public static MissionFSM main;

	public enum Event { CarcassBitten, OUTPUT_TOGGLED_ON, OUTPUT_TOGGLED_OFF, OptionsMenuOn, OptionsMenuOff, DIALOG_SHOWN, DIALOG_DONE }

	public class State {
		string name;

		public State(string name) {
			this.name = name;
		}

		public string StateName() {
			return name;
		}
	}

	public GameObject carcassPrefab;
	public GameObject coyotePackPrefab;
	public GameObject grizzlyPrefab;
	public float scavengerSpawnDistance = 40;
	public float respawnDelay = 5;
	public float scavengerBiteReach = 3; // scavengers bite while the player is this close
	public bool socialActive = false; // a stranger pack's territory holds the player

	State state = new State("Explore");
	SaveGameFacade.WolfStats stats = new SaveGameFacade.WolfStats();
	bool optionsOpen = false;
	bool respawnPending = false;
	Transform defendedCarcass;
	float scavengerDestroyDistance;
	GameObject scavengers;

	public void Awake() {
		main = this;
	}

	/// <summary>
	/// A single-player game opens with the welcome tutorial once every script has started.
	/// </summary>
	public IEnumerator Start() {
		yield return null;
		if (!NetworkController.main.doNetworking)
			((QuestAlert)FindObjectOfType(typeof(QuestAlert))).ShowTutorial(0);
	}

	public void RegisterEvent(Event e) {
		if (e == Event.CarcassBitten) stats.carcassesFed++;
		else if (e == Event.OptionsMenuOn) optionsOpen = true;
		else if (e == Event.OptionsMenuOff) optionsOpen = false;
	}

	public State CurrentState() {
		return state;
	}

	public void Update() {
		if (!optionsOpen) stats.timeInGame += Time.deltaTime;

		Transform player = WolfWalker.singleton ? WolfWalker.singleton.transform : null;
		// Scavengers go once their carcass is gone, or the player is farther than the trigger's
		// distance from it.
		if (scavengers && player && (!defendedCarcass || (player.position - defendedCarcass.position).magnitude > scavengerDestroyDistance)) {
			Destroy(scavengers);
			state = new State("Explore");
		}
		if (scavengers && player) {
			Component[] bites = scavengers.GetComponentsInChildren(typeof(AttackZone));
			for (int i = 0; i < bites.Length; i++)
				((AttackZone)bites[i]).attacking = (bites[i].transform.position - player.position).magnitude < scavengerBiteReach;
		}
		if (player && !respawnPending && ((Physiology)player.GetComponent(typeof(Physiology))).health <= 0) {
			stats.deaths++;
			respawnPending = true;
			Invoke("Respawn", respawnDelay);
		}
	}

	/// <summary>
	/// The dead player's wolf comes back at full health at the spawn point.
	/// </summary>
	public void Respawn() {
		respawnPending = false;
		if (!WolfWalker.singleton) return;
		Transform spawn = GameObject.Find("WolfPlayerSpawn").transform;
		WolfWalker.singleton.transform.position = spawn.position;
		Physiology phys = (Physiology)WolfWalker.singleton.GetComponent(typeof(Physiology));
		phys.Recover(phys.maxHealth);
	}

	public void OnCarcassAreaTrigger(GameObject trigger) {
		((CarcassTrigger)trigger.GetComponent(typeof(CarcassTrigger))).DoInstantiate(true);
	}

	/// <summary>
	/// Sends a coyote pack or a grizzly from scavengerSpawnDistance away to the carcass.
	/// </summary>
	public void RegisterStandaloneCarcass(Transform carcass, float destroyDistance, GameObject trigger, CreatureType type) {
		Vector3 pos = carcass.position + Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * Vector3.forward * scavengerSpawnDistance;
		if (Terrain.activeTerrain) pos.y = Terrain.activeTerrain.SampleHeight(pos);
		scavengers = (GameObject)Instantiate(type == CreatureType.Bear ? grizzlyPrefab : coyotePackPrefab, pos, Quaternion.identity);
		Component[] seekers = scavengers.GetComponentsInChildren(typeof(SteeringSeek));
		for (int i = 0; i < seekers.Length; i++)
			((SteeringSeek)seekers[i]).SetTarget(carcass);
		if (type == CreatureType.Coyote)
			((CarcassTrigger)trigger.GetComponent(typeof(CarcassTrigger))).RegisterCoyotes(scavengers);
		defendedCarcass = carcass;
		scavengerDestroyDistance = destroyDistance;
		state = new State("DefendCarcass");
	}

	public void CancelDefendCarcass() {
		state = new State("Explore");
	}

	/// <summary>
	/// A carcass placed at a carcass trigger's spot is handed to that trigger, which then uses it.
	/// </summary>
	public void PlaceCarcass(Vector3 position, float food) {
		GameObject carcass = (GameObject)Instantiate(carcassPrefab, position, Quaternion.identity);
		((Carcass)carcass.GetComponentInChildren(typeof(Carcass))).SetFoodPoints(food);
		foreach (CarcassTrigger trigger in FindObjectsOfType(typeof(CarcassTrigger))) {
			Vector3 apart = trigger.transform.position - position;
			apart.y = 0;
			if (apart.magnitude < 1)
				trigger.ReplaceCarcassObject(carcass);
		}
	}

	public void SetExperience(float experience) {
		((Physiology)WolfWalker.singleton.GetComponent(typeof(Physiology))).experience = experience;
	}

	public void SetPlayerStats(SaveGameFacade.WolfStats playerStats) {
		stats = playerStats;
	}

	public SaveGameFacade.WolfStats GetPlayerStats() {
		return stats;
	}

	public GameObject InstantiateMate(Transform wolf, Vector3 pos) {
		return NetworkController.CreateWolfMate(pos, wolf.rotation);
	}

	public void SetMultiPlayer() {
		((TogglePlayerName)FindObjectOfType(typeof(TogglePlayerName))).SetNametagStatus(true);
	}

	public void SetSinglePlayer() {
		((TogglePlayerName)FindObjectOfType(typeof(TogglePlayerName))).SetNametagStatus(false);
	}

	public bool GetSocialActive() {
		return socialActive;
	}

	/// <summary>
	/// Saving and loading are allowed except while defending a carcass.
	/// </summary>
	public bool GetLoadSaveLock() {
		return state.StateName() != "DefendCarcass";
	}

	public bool GetRespawnStatus() {
		return respawnPending;
	}
}
