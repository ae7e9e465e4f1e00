/*
 * Draws the wolfName label over this object's "POV" child, using whichever camera is active: the
 * map camera when the map is shown, the main camera otherwise. Its starting visibility comes from
 * the TogglePlayerName setting.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class PlayerNameDisplay : MonoBehaviour
{
	public GUISkin guiSkin;

	private int windowWidth;

	private int windowHeight;

	private WorldMap map;

	private Transform pov;

	public string wolfName;

	public bool doGUIStuff;

	private Vector3 pos;

	public PlayerNameDisplay()
	{
		windowWidth = 125;
		windowHeight = 35;
		doGUIStuff = false;
	}

	public virtual void Start()
	{
		pov = transform.Find("POV");
		map = (WorldMap)UnityEngine.Object.FindObjectOfType(typeof(WorldMap));
		// Reads the current nametag setting by name through the runtime, so the label starts in
		// the state that setting holds.
		ShowHideName(RuntimeServices.UnboxBoolean(RuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(TogglePlayerName)), "GetNametagStatus", new object[0])));
	}

	public virtual void ShowHideName(bool show)
	{
		doGUIStuff = show;
	}

	public virtual void OnGUI()
	{
		if (!doGUIStuff)
		{
			return;
		}
		if (map.mapCam.active)
		{
			pos = map.mapCam.camera.WorldToScreenPoint(pov.position);
			// In map view the label is raised 30 pixels above the point.
			pos.y = pos.y + 30f;
		}
		else
		{
			pos = Camera.main.WorldToScreenPoint(pov.position);
		}
		// A non-positive z means the point is behind the camera, so nothing is drawn.
		if (pos.z > 0f)
		{
			GUI.skin = guiSkin;
			// Screen points count y from the bottom and GUI rects from the top, so y is flipped.
			GUILayout.BeginArea(new Rect(pos.x, (float)Screen.height - pos.y, (float)windowWidth, (float)windowHeight));
			GUILayout.BeginVertical();
			GUILayout.BeginHorizontal();
			GUILayout.Label(wolfName, "player_name");
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			GUILayout.FlexibleSpace();
			GUILayout.EndVertical();
			GUILayout.EndArea();
		}
	}

	public virtual void Main()
	{
	}
}
