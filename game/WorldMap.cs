using UnityEngine;

/// <summary>
/// The world map; its camera object is active while the map shows.
/// </summary>
public class WorldMap:MonoBehaviour {
	public GameObject mapCam;
}
