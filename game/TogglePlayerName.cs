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

	/// <summary>
	/// The key applies one shared flag to every Player-tagged object and to the first Mate-tagged
	/// object. Each Player object needs a PlayerNameDisplay.
	/// </summary>
	public void Update()
	{
		if (Input.GetButtonDown("Player Info Toggle") && !ChatWindow.chatActive)
		{
			nametags = !nametags;
			GameObject[] array = GameObject.FindGameObjectsWithTag("Player");
			GameObject[] array2 = array;
			int num = 0;
			int length = array2.Length;
			while (num < length)
			{
				GameObject gameObject = array2[num];
				((PlayerNameDisplay)gameObject.GetComponent(typeof(PlayerNameDisplay))).ShowHideName(nametags);
				num = checked(num + 1);
			}
			GameObject gameObject2 = GameObject.FindWithTag("Mate");
			if ((bool)gameObject2)
			{
				((PlayerNameDisplay)gameObject2.GetComponent(typeof(PlayerNameDisplay))).ShowHideName(nametags);
			}
		}
	}

	/// <summary>
	/// The getter and setters below change only the flag. Name tags update only on the next key
	/// press.
	/// </summary>
	public bool GetNametagStatus()
	{
		return nametags;
	}

	public void ToggleNametagStatus()
	{
		nametags = !nametags;
	}

	public void SetNametagStatus(bool flag)
	{
		nametags = flag;
	}

	public void Main()
	{
	}
}
