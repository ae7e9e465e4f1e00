/*
 * Shows a rolling list of the latest posted lines in this object's GUIText, keeping at most
 * maxLines of them, and clears the display postingDelay seconds after each post. Start must run
 * first, because it sets the static singleton and creates the list.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Messenger : MonoBehaviour
{
	public static Messenger singleton;

	public UnityScript.Lang.Array messages;

	public int maxLines;

	public float postingDelay;

	public Messenger()
	{
		maxLines = 5;
		postingDelay = 8f;
	}

	public virtual void Start()
	{
		singleton = this;
		messages = new UnityScript.Lang.Array();
	}

	public static void PostDebug(string str)
	{
		if (singleton)
		{
			singleton.StartCoroutine_Auto(singleton.PostMessage(str));
		}
	}

	/// <summary>
	/// Unlike PostDebug, this does not check that singleton exists.
	/// </summary>
	public static void Post(string str)
	{
		singleton.StartCoroutine_Auto(singleton.PostMessage(str));
	}

	public virtual IEnumerator PostMessage(string str)
	{
		messages.Add(str + "\n");
		// With maxLines 5, a sixth message drops the oldest one, so five remain.
		if (messages.length > maxLines)
		{
			messages.Shift();
		}
		string text = string.Empty;
		for (int i = 0; i < messages.length; i++)
		{
			text += messages[i];
		}
		if (guiText)
		{
			guiText.text = text;
		}
		// After the wait the whole display is cleared, including any lines posted during the wait.
		yield return new WaitForSeconds(postingDelay);
		if (guiText)
		{
			guiText.text = string.Empty;
		}
	}

	public virtual void Main()
	{
	}
}
