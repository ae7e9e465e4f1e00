using UnityEngine;

/// <summary>
/// A stranger pack's territory. While the player is inside it, a social scene is on; each entry
/// meets the pack, and before a mate is found the meeting at the dispersal threshold is a
/// dispersal encounter. At Start the scent trail under it marks the territory with spokes.
/// </summary>
public class StrangerWolfTrigger:MonoBehaviour {
	static bool firstMateFound = false;
	public NPCPackDefinition npcPackPrefab;
	public int dispersalThreshold = 3;
	public int territorySpokes = 8;
	int npcsMet = 0;

	public void Start() {
		LayDownScentTrail marker = (LayDownScentTrail)GetComponentInChildren(typeof(LayDownScentTrail));
		if (marker)
			marker.LaySpokes(transform.position, ((SphereCollider)collider).radius, territorySpokes, "Territory Marker");
	}

	public static void SetFirstMateFound(bool found) {
		firstMateFound = found;
	}

	public int GetNPCsMet() {
		return npcsMet;
	}

	public void SetNPCsMet(int met) {
		npcsMet = met;
	}

	public int GetDispersalThreshold() {
		return dispersalThreshold;
	}

	public void SetDispersalThreshold(int threshold) {
		dispersalThreshold = threshold;
	}

	public void OnTriggerEnter(Collider coll) {
		if (coll.tag != "Player") return;
		npcsMet++;
		MissionFSM.main.socialActive = true;
		if (!firstMateFound && npcsMet == dispersalThreshold)
			MissionFSM.main.GetPlayerStats().dispersalMateEncounters++;
	}

	public void OnTriggerExit(Collider coll) {
		if (coll.tag == "Player")
			MissionFSM.main.socialActive = false;
	}
}
