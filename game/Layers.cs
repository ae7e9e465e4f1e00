using UnityEngine;

/// <summary>
/// The project's layer numbers, matching the engine's layer names.
/// </summary>
public class Layers {
	public static int scape = 8;
	public static int obstacles = 9;
	public static int scent = 10;
	public static int actionZones = 11;

	public static int CreateInclusiveMask(params int[] layers) {
		int mask = 0;
		for (int i = 0; i < layers.Length; i++)
			mask |= 1 << layers[i];
		return mask;
	}
}
