using UnityEngine;

/// <summary>
/// While enabled, shows the frame rate averaged over each updateInterval.
/// </summary>
public class AveragedFPS:MonoBehaviour {
	public float updateInterval = 1;
	float accumulated = 0;
	int frames = 0;
	float timeLeft = 0;
	string fps = string.Empty;

	public void Update() {
		timeLeft -= Time.deltaTime;
		accumulated += Time.timeScale / Time.deltaTime;
		frames++;
		if (timeLeft <= 0) {
			fps = (accumulated / frames).ToString("f1");
			timeLeft = updateInterval;
			accumulated = 0;
			frames = 0;
		}
	}

	public void OnGUI() {
		GUI.Label(new Rect(Screen.width - 100, 10, 90, 20), "FPS: " + fps);
	}
}
