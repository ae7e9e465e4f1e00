using UnityEngine;

/// <summary>
/// The volume of the theme music's AudioSource on its object.
/// </summary>
public class MusicFSM:MonoBehaviour {
	public float GetVolume() {
		return audio.volume;
	}

	public void SetVolume(float volume) {
		audio.volume = volume;
	}
}
