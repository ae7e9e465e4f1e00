/*
 * Flips one nametag flag when "Player Info Toggle" is pressed outside chat, then pushes it to the
 * PlayerNameDisplay on each "Player"-tagged object and on the "Mate" object. Get, Toggle and Set
 * change only the flag, and displays catch up at the next button press.
 */
using System;
using UnityEngine;

[Serializable]
public class TogglePlayerName : MonoBehaviour
{
	private bool nametags;

	public TogglePlayerName()
	{
		nametags = false;
	}

	public void Update()
	{
		if (Input.GetButtonDown("Player Info Toggle") && !ChatWindow.chatActive)
		{
			nametags = !nametags;
			// Players are looked up on every press, so wolves that join later are included the
			// next time the button is pressed.
			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			int i = 0;
			int length = players.Length;
			while (i < length)
			{
				GameObject player = players[i];
				((PlayerNameDisplay)player.GetComponent(typeof(PlayerNameDisplay))).ShowHideName(nametags);
				i = checked(i + 1);
			}
			GameObject mate = GameObject.FindWithTag("Mate");
			if (mate)
			{
				((PlayerNameDisplay)mate.GetComponent(typeof(PlayerNameDisplay))).ShowHideName(nametags);
			}
		}
	}

	public bool GetNametagStatus()
	{
		return nametags;
	}

	public void ToggleNametagStatus()
	{
		nametags = !nametags;
	}

	public void SetNametagStatus(bool status)
	{
		nametags = status;
	}

	public void Main()
	{
	}
}
