/*
 * Static flags shared by windows. While otherIsOpen is true, both cursor helpers do nothing. Awake
 * and every level load reset both flags.
 */
using System;
using UnityEngine;

[Serializable]
public class WindowManager : MonoBehaviour
{
	public static WindowManager singleton;

	public static bool isLocked;

	public static bool otherIsOpen;

	public WindowManager()
	{
	}

	public void Awake()
	{
		singleton = this;
		isLocked = false;
		otherIsOpen = false;
	}

	public void OnLevelWasLoaded(int level)
	{
		ClearAll();
	}

	public static void RelockCursor()
	{
		if (!otherIsOpen)
		{
			Screen.lockCursor = true;
		}
	}

	public static void UnlockCursor()
	{
		if (!otherIsOpen)
		{
			Screen.lockCursor = false;
		}
	}

	public static void ClearAll()
	{
		isLocked = false;
		otherIsOpen = false;
	}

	public void Main()
	{
	}
}
