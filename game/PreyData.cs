/*
 * Fills in the target panel each frame from the Cursor3D's active action zone: a name and a life
 * bar, plus an arrow over the zone's hotpoint. Social wolves get their health but no arrow, and
 * the panel hides when no zone is active.
 */
using System;
using UnityEngine;

[Serializable]
public class PreyData : MonoBehaviour
{
	public GUIText nameText;

	public GUITexture lifeMeter;

	private float lifeMeterXMin;

	private float lifeMeterXMax;

	public GameObject currentTargetArrow;

	public float animationTime;

	private GUIObject gui;

	public static PreyData singleton;

	public PreyData()
	{
		animationTime = 0.5f;
	}

	public virtual void Start()
	{
		PreyData.singleton = this;
		gui = (GUIObject)GetComponent(typeof(GUIObject));
		if (lifeMeter)
		{
			// The meter's starting inset gives the empty and full edges used by SetLifeBar.
			lifeMeterXMin = lifeMeter.pixelInset.xMin;
			lifeMeterXMax = lifeMeter.pixelInset.xMax;
		}
	}

	public virtual void Update()
	{
		ActionZone zone = Cursor3D.singleton.activeActionZone;
		// For a social wolf, the arrow is hidden and health comes from its Physiology; a creature
		// other than a wolf shows an empty name.
		if (zone && zone.transform.parent && zone.transform.parent.tag == "SocialWolf")
		{
			currentTargetArrow.active = false;
			Physiology physiology = (Physiology)zone.transform.parent.GetComponent(typeof(Physiology));
			if (physiology)
			{
				string text = string.Empty;
				if (physiology.creatureType == CreatureType.Wolf)
				{
					text = physiology.packName + " " + physiology.sex.ToString();
				}
				SetLifeBar(text, physiology.getHealthFraction());
				gui.visible = true;
			}
			return;
		}
		if (zone)
		{
			SetLifeBar(zone.zoneName, zone.getLifebarValue());
			gui.visible = true;
			currentTargetArrow.active = true;
			// The viewport coordinates go straight into the arrow's position, and z is then set to
			// -10.
			currentTargetArrow.transform.position = Camera.main.WorldToViewportPoint(zone.getUIHotpoint());
			Vector3 position = currentTargetArrow.transform.position;
			position.z = -10f;
			currentTargetArrow.transform.position = position;
		}
		else
		{
			gui.visible = false;
			currentTargetArrow.active = false;
		}
	}

	public virtual void SetLifeBar(string myName, float myAmount)
	{
		nameText.text = myName;
		// Each call moves the bar 20% of the way to its target. With edges 10 and 110 and amount
		// 0.5 the target is 60, so a bar at 110 goes to 100, then 92, and so on. Clamp keeps it
		// within the edges.
		float targetXMax = Mathf.Lerp(lifeMeterXMin, lifeMeterXMax, myAmount);
		float newXMax = Mathf.Clamp(Mathf.Lerp(lifeMeter.pixelInset.xMax, targetXMax, 0.2f), lifeMeterXMin, lifeMeterXMax);
		Rect pixelInset = lifeMeter.pixelInset;
		pixelInset.xMax = newXMax;
		lifeMeter.pixelInset = pixelInset;
	}

	public virtual void Main()
	{
	}
}
