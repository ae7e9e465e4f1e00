/*
 * Editor-only teleport helper that destroys itself in built players. In the editor, releasing Jump
 * while chat and social mode are inactive sends "Teleport" with the next transform to the player
 * object.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Teleports : MonoBehaviour
{
	public GameObject triggerCreature;

	public Transform[] teleports;

	private int teleportIndex;

	public Teleports()
	{
		teleportIndex = 0;
	}

	public void Start()
	{
		if (!Application.isEditor)
		{
			UnityEngine.Object.Destroy(this);
		}
	}

	public void Update()
	{
		if (!triggerCreature)
		{
			triggerCreature = GameObject.FindWithTag("Player");
		}
		if (Input.GetButtonUp("Jump") && triggerCreature && !ChatWindow.chatActive && !MissionFSM.main.GetSocialActive())
		{
			triggerCreature.BroadcastMessage("Teleport", teleports[RuntimeServices.NormalizeArrayIndex(teleports, teleportIndex)]);
			teleportIndex = checked(teleportIndex + 1);
			// The index wraps after the last entry, so three teleports are visited 0, 1, 2, 0.
			if (teleportIndex > checked(teleports.Length - 1))
			{
				teleportIndex = 0;
			}
		}
	}

	public void Main()
	{
	}
}
