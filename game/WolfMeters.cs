/*
 * Drives the HUD health and energy meters and the mate status icon for the player's wolf. Start
 * loads the meter frames from Resources, hides the status icon, shows both meters full and
 * schedules RefreshMeters. The meters track live values only after SetPlayerWolf supplies phys,
 * and that call also forwards the wolf to every registered listener. The wolf's display name lives
 * in this object's GUIText. When tutorials are on, ShowFullMessage shows a "You're Full!" box for
 * three seconds.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class WolfMeters : MonoBehaviour
{
	public float updateRate;

	public GUITexture healthMeter;

	public Texture2D[] healthTex;

	public GUITexture energyMeter;

	public Texture2D[] energyTex;

	public Texture2D heartTex;

	public Texture2D bonusTex;

	public AudioClip fullSound;

	public GUISkin guiSkin;

	public bool full;

	[HideInInspector]
	public Physiology phys;

	[HideInInspector]
	public WolfWalker walker;

	private GameObject status;

	private GameObject statusBG;

	private GUITexture statusTex;

	private GameObject wolf;

	[HideInInspector]
	public ArrayList listeners;

	public WolfMeters()
	{
		updateRate = 0.75f;
		full = false;
		listeners = new ArrayList();
	}

	public void Start()
	{
		for (int i = 0; i < healthTex.Length; i = checked(i + 1))
		{
			// Both arrays are filled by one loop bounded by healthTex.Length, so energyTex needs
			// at least as many slots. Names are built by concatenation, so i = 0 loads
			// "newhealth001".
			healthTex[RuntimeServices.NormalizeArrayIndex(healthTex, i)] = (Texture2D)Resources.Load("wolfmeter_health/newhealth00" + checked(i + 1));
			energyTex[RuntimeServices.NormalizeArrayIndex(energyTex, i)] = (Texture2D)Resources.Load("wolfmeter_energy/newstrength00" + checked(i + 1));
		}
		status = GameObject.Find("wolfMateStatus");
		statusBG = GameObject.Find("wolfMateStatusBG");
		statusTex = (GUITexture)status.GetComponent(typeof(GUITexture));
		// Color is a struct, so the alpha is set on a copy and the copy is assigned back.
		Color color = statusTex.color;
		color.a = 1f;
		statusTex.color = color;
		status.active = false;
		statusBG.active = false;
		SetHealth(1f);
		SetEnergy(1f);
		// The first refresh happens after updateRate seconds and then repeats at that interval.
		InvokeRepeating("RefreshMeters", updateRate, updateRate);
	}

	/// <summary>
	/// Every updateRate seconds the meters show the player's health and energy as they are now.
	/// </summary>
	public void RefreshMeters()
	{
		if (phys)
		{
			SetHealth(phys.getHealthFraction());
			SetEnergy(phys.energy);
		}
	}

	public void RegisterListener(GameObject go)
	{
		listeners.Add(go);
	}

	public void SendWolfToListeners()
	{
		IEnumerator enumerator = listeners.GetEnumerator();
		while (enumerator.MoveNext())
		{
			GameObject listener = (GameObject)RuntimeServices.Coerce(enumerator.Current, typeof(GameObject));
			// DontRequireReceiver means listeners without a SetWolf method are skipped silently.
			listener.SendMessage("SetWolf", wolf, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void SetPlayerWolf(GameObject theWolf)
	{
		wolf = theWolf;
		phys = (Physiology)wolf.GetComponent(typeof(Physiology));
		walker = (WolfWalker)wolf.GetComponent(typeof(WolfWalker));
		SendWolfToListeners();
	}

	[Boo.Lang.DuckTyped]
	public object GetName()
	{
		return RuntimeServices.GetProperty(GetComponent(typeof(GUIText)), "text");
	}

	public void SetName(string myName)
	{
		RuntimeServices.SetProperty(GetComponent(typeof(GUIText)), "text", myName);
	}

	public float GetSpeed()
	{
		return walker.gallopSpeed;
	}

	public IEnumerator ShowFullMessage()
	{
		// The sound and box run only when the QuestAlert in the scene has showTutorials enabled.
		if (RuntimeServices.ToBool(RuntimeServices.GetProperty(UnityEngine.Object.FindObjectOfType(typeof(QuestAlert)), "showTutorials")))
		{
			audio.clip = fullSound;
			audio.Play();
			full = true;
			yield return new WaitForSeconds(3f);
			full = false;
		}
	}

	public void OnGUI()
	{
		if (full)
		{
			GUI.skin = guiSkin;
			GUILayout.BeginArea(new Rect(170f + Screen.width * 0.05f, 65f + Screen.height * 0.1f, 100f, 30f));
			GUILayout.Box("You're Full!", "plain_box");
			GUILayout.EndArea();
		}
	}

	public void SetMateStatus(bool isVisible)
	{
		// When networking is on, the icon shows bonusTex and its background stays hidden.
		// Otherwise it shows the heart, and the background follows isVisible.
		if (RuntimeServices.ToBool(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
		{
			statusTex.texture = bonusTex;
			statusBG.active = false;
		}
		else
		{
			statusTex.texture = heartTex;
			statusBG.active = isVisible;
		}
		status.active = isVisible;
	}

	public void SetStatusAlpha(object alpha)
	{
		Color color = statusTex.color;
		// Lerp toward 0 at t = 0.5 halves the given alpha, so 0.8 becomes 0.4.
		color.a = Mathf.Lerp(RuntimeServices.UnboxSingle(alpha), 0f, 0.5f);
		statusTex.color = color;
	}

	public void SetHealth(object percent)
	{
		// Maps a fraction to a frame: round(length × percent) − 1, clamped at 0. With 10 frames,
		// 0.46 gives round(4.6) − 1 = 4, 1.0 gives 9, and 0 gives −1, which clamps to 0.
		int frame = checked((int)Mathf.Clamp(Mathf.Round(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Multiply", healthTex.Length, percent))) - 1, 0f, healthTex.Length));
		healthMeter.texture = healthTex[RuntimeServices.NormalizeArrayIndex(healthTex, frame)];
	}

	public void SetEnergy(object percent)
	{
		// Uses the same frame mapping as SetHealth, with energy passed as a 0 to 1 fraction.
		int frame = checked((int)Mathf.Clamp(Mathf.Round(RuntimeServices.UnboxSingle(RuntimeServices.InvokeBinaryOperator("op_Multiply", energyTex.Length, percent))) - 1, 0f, energyTex.Length));
		energyMeter.texture = energyTex[RuntimeServices.NormalizeArrayIndex(energyTex, frame)];
	}

	public void Main()
	{
	}
}
