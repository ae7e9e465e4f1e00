using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class PreyData : MonoBehaviour
{
	public GUIText nameText;

	public GUITexture lifeMeter;

	private float LMXMin;

	private float LMXMax;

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
		PreyData preyData = this;
		PreyData.singleton = this;
		preyData.gui = (GUIObject)((Component)this).GetComponent(typeof(GUIObject));
		if ((bool)preyData.lifeMeter)
		{
			// These are the extents of the bar at full health. A health fraction maps linearly
			// between them.
			preyData.LMXMin = preyData.lifeMeter.pixelInset.xMin;
			preyData.LMXMax = preyData.lifeMeter.pixelInset.xMax;
		}
	}

	public virtual void Update()
	{
		PreyData preyData = this;
		ActionZone zone = Cursor3D.singleton.activeActionZone;
		// Social wolves show no target arrow. The name is filled in only for wolves (pack and sex)
		// and is empty for other creatures.
		if ((bool)zone && (bool)zone.transform.parent && RuntimeServices.EqualityOperator(((Component)zone.transform.parent).tag, "SocialWolf"))
		{
			currentTargetArrow.active = false;
			Physiology physiology = (Physiology)((Component)zone.transform.parent).GetComponent(typeof(Physiology));
			if ((bool)physiology)
			{
				string text = string.Empty;
				if (physiology.creatureType == CreatureType.Wolf)
				{
					text = physiology.packName + " " + physiology.sex.ToString();
				}
				preyData.SetLifeBar(text, physiology.getHealthFraction());
				preyData.gui.visible = true;
			}
			return;
		}
		if ((bool)zone)
		{
			preyData.SetLifeBar(zone.zoneName, zone.getLifebarValue());
			preyData.gui.visible = true;
			preyData.currentTargetArrow.active = true;
			preyData.currentTargetArrow.transform.position = Camera.main.WorldToViewportPoint(zone.getUIHotpoint());
			Vector3 position = preyData.currentTargetArrow.transform.position;
			// The viewport depth is replaced with a fixed z of -10.
			position.z = -10f;
			preyData.currentTargetArrow.transform.position = position;
		}
		else
		{
			preyData.gui.visible = false;
			preyData.currentTargetArrow.active = false;
		}
	}

	public virtual void SetLifeBar(string myName, float myAmount)
	{
		nameText.text = myName;
		float num = Mathf.Lerp(LMXMin, LMXMax, myAmount);
		// The bar moves 20% of the way toward its target on each call. For example, with extents 0
		// to 200, amount 0.5 gives a target of 100, so a bar at 200 moves to 180. The clamp keeps
		// the result within the full-bar extents.
		float num2 = Mathf.Clamp(Mathf.Lerp(lifeMeter.pixelInset.xMax, num, 0.2f), LMXMin, LMXMax);
		Rect pixelInset = lifeMeter.pixelInset;
		pixelInset.xMax = num2;
		lifeMeter.pixelInset = pixelInset;
	}

	public virtual void Main()
	{
	}
}
