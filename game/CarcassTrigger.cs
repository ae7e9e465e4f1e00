using UnityEngine;
using System.Collections;

public class CarcassTrigger:MonoBehaviour {
	public GameObject triggerCreature;
	
	public GameObject carcassPrefab;
	public float lifetimeCheckInterval = 20;
	public float maxStayAliveDistance  = 30;
	public bool spawnsCoyote;
	public bool spawnsGrizzly;
	public float chanceOfGrizzly = 0.25f;
	public float maxCoyoteSpawnDelay = 10f;
	public float minCoyoteSpawnDelay = 0;
	public float destroyCoyoteOnEnemyDistance = 50;
	
	public GameObject previewPlume;

	bool carcassIsActive = false;
	private GameObject carcassInstance;
	Collider storedCollider; //used for revisit trigger
	MissionFSM missionManager;
	GameObject coyotesFlockInstance;
	TerrainData terrainData;
	Vector3 spawnPos;
	public float groundHeight = -0.2f;
	
	public LayerMask terrainMask;
	
	public bool playerExited = false; //whether the player who triggered the coyotes in the first place has exited the trigger zone

	public void Start() {
		// Needs a scene object named "MissionManager" that carries a MissionFSM.
		missionManager = (MissionFSM) GameObject.Find("MissionManager").GetComponent(typeof(MissionFSM));

		//sets position appropriately above terrain
		if (!terrainData && Terrain.activeTerrain) terrainData = Terrain.activeTerrain.terrainData;
		spawnPos = transform.position;
		// GetInterpolatedHeight takes 0..1 coordinates; dividing world x/z by terrain size treats
		// them as terrain-local, which holds when the terrain sits at the world origin.
		spawnPos.y = terrainData.GetInterpolatedHeight(spawnPos.x / terrainData.size.x, spawnPos.z / terrainData.size.z);
		transform.position = spawnPos;
	}
	
	public void SetCarcassActive() {
		carcassIsActive = true;
	}
	
	public void DoInstantiate (bool doit) {
		// Started by name, so StopCoroutine("InstantiateCreature") can cancel it during its waits.
		StartCoroutine("InstantiateCreature", doit);
	}
	
	//instantiates the carcass, arrow labels for the carcass, defend zone, and (if applicable), the animals that you must defend your carcass against
	public IEnumerator InstantiateCreature(bool doit) {
		// Runs once per trigger; SetCarcassActive also blocks it.
		if (doit && !carcassIsActive) {
			carcassIsActive = true;
			
			// An existing instance, e.g. one set by ReplaceCarcassObject, is reused. The server
			// spawns over the network, offline play spawns locally, and a client spawns nothing.
			if (NetworkController.main.doNetworking && Network.isServer)
				carcassInstance = carcassInstance == null ? (GameObject) Network.Instantiate(carcassPrefab, spawnPos, Quaternion.identity, 0) : carcassInstance;
			else if(!Network.isClient)
				carcassInstance = carcassInstance == null ? (GameObject) Instantiate(carcassPrefab, spawnPos, Quaternion.identity) : carcassInstance;

			RaycastHit hit = new RaycastHit();
			// The ray starts 2 units up and runs 5, so ground up to 3 units below the carcass is
			// found.
			if (Physics.Raycast(carcassInstance.transform.position + Vector3.up * 2, Vector3.down, out hit, 5, terrainMask)) {
				Vector3 forward = carcassInstance.transform.TransformDirection(Vector3.forward);
				Vector3 normal = hit.normal;
				// This keeps the surface normal and bends forward onto the slope, so the carcass
				// lies flat while keeping its heading.
				Vector3.OrthoNormalize(ref normal, ref forward);
				Quaternion rot = Quaternion.identity;
				rot.SetLookRotation(forward,normal);
				carcassInstance.transform.rotation = rot;
			}
			
			//removes rotation around z axis
			carcassInstance.transform.rotation = Quaternion.Euler(
				carcassInstance.transform.rotation.eulerAngles.x, 
				carcassInstance.transform.rotation.eulerAngles.y, 
				0 //angle
			);
		
			// The preview plume stays for 5 s after the carcass appears; the scavengers come 0 to
			// 10 s later by default.
			yield return new WaitForSeconds(5);
			
			Destroy(previewPlume);
			
			yield return new WaitForSeconds(Random.Range(minCoyoteSpawnDelay, maxCoyoteSpawnDelay));

			//if both coyotes and grizzlies are set to being true, one of them is false based on chanceOfGrizzly
			if (spawnsCoyote && spawnsGrizzly) {
				// With 0.25, a grizzly is picked about one run in four. The choice overwrites the
				// flags, so later runs keep it.
				if (Random.value < chanceOfGrizzly) {
					spawnsCoyote = false;
					spawnsGrizzly = true;
				}
				else {
					spawnsCoyote = true;
					spawnsGrizzly = false;
				}
			}

			// Skipped if the player left during the waits. A grizzly is sent whenever coyotes are
			// off.
			if ((spawnsCoyote||spawnsGrizzly) && !playerExited) missionManager.RegisterStandaloneCarcass(carcassInstance.transform, destroyCoyoteOnEnemyDistance, gameObject, !spawnsCoyote ? CreatureType.Bear : CreatureType.Coyote);
		}
	}
	
	public void RegisterCoyotes(GameObject coyotes) {
		coyotesFlockInstance = coyotes;
	}
	
	public void SetTriggerCreature(GameObject trig) {
		triggerCreature = trig;
	}
	
	public void SetCollider(Collider coll) {
		storedCollider = coll;
	}
	
	public void ReplaceCarcassObject (GameObject carc) {
		carcassInstance = carc;
		transform.position = carc.transform.position; //so that it can be accepted by the scavenger FSM
	}
	
	public void OnTriggerEnter(Collider coll) {
		// Only the server or offline play reacts to the trigger.
		if (Network.isClient) return;
		if (coll.tag == "Player") { //player entering the trigger (either to trigger the carcass or for the revisit trigger event)
			playerExited = false; //assume the player is in there, since this just happened
			triggerCreature = coll.gameObject;
			storedCollider = coll;
			missionManager.OnCarcassAreaTrigger(gameObject); //report the event
		}
	}
	
	public void OnTriggerExit(Collider coll) {
		if (Network.isClient) return;
		if (coll.tag == "Player") {
			playerExited = true;
			if (missionManager.CurrentState().StateName() == "DefendCarcass") //if the player leaves the area in FSM_DefendCarcass
				missionManager.CancelDefendCarcass(); //start over with this code when the player comes back
		}
	}
}
