/*
 * Shows a modal window whose heading, body and button text come from one DialogContent entry, and
 * notifies registered GameObjects when that window is dismissed. ShowDialog, ShowAlert and
 * ShowTutorial each select an entry, open the window, lock WindowManager and report DIALOG_SHOWN.
 * ShowAlert draws no button, so its window stays open until other code clears the public
 * doGUIStuff. ShowTutorial does nothing while showTutorials is off, and QualityMenu sets that
 * flag.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class QuestAlert : MonoBehaviour
{
	public DialogContent[] content;

	public Vector2 dimensions = new Vector2(500f, 400f);

	public GUISkin guiSkin;

	public bool doGUIStuff;

	public int dialogIndex = 0;

	private DialogContent currentDialog;

	private Rect windowRect;

	public bool showButton = true;

	public bool showTutorials = true;

	public Texture2D icon;

	private int lastAlert;

	public ArrayList listeners = new ArrayList();

	private MissionFSM missionManager;

	public void Start()
	{
		missionManager = (MissionFSM)FindObjectOfType(typeof(MissionFSM));
		// Centres the window horizontally and places its top a third of the way down. For example,
		// a 1024×768 screen gives x 262 and y 256.
		windowRect = new Rect((Screen.width - dimensions.x) / 2, Screen.height / 3, dimensions.x, dimensions.y);
		// The value -1 means no dialog has been shown yet.
		lastAlert = -1;
	}

	public void RegisterListener(GameObject go)
	{
		// Duplicates are not filtered out, so an object registered twice receives AlertDone twice.
		listeners.Add(go);
	}

	public void TellListeners(int index)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(listeners);
		while (enumerator.MoveNext())
		{
			GameObject listener = (GameObject)RuntimeServices.Coerce(enumerator.Current, typeof(GameObject));
			// Destroyed listeners test false and are skipped, but they stay in the list.
			if (listener)
			{
				// DontRequireReceiver lets listeners without an AlertDone method be called without
				// error.
				listener.SendMessage("AlertDone", index, SendMessageOptions.DontRequireReceiver);
				UnityRuntimeServices.Update(enumerator, listener);
			}
		}
	}

	public void ShowDialog(int index)
	{
		// An index outside content throws, and in that case nothing is shown.
		currentDialog = content[index];
		showButton = true;
		doGUIStuff = true;
		WindowManager.isLocked = true;
		lastAlert = index;
		if (missionManager)
		{
			missionManager.RegisterEvent(MissionFSM.Event.DIALOG_SHOWN);
		}
	}

	public void ShowAlert(int index)
	{
		currentDialog = content[index];
		showButton = false;
		doGUIStuff = true;
		WindowManager.isLocked = true;
		lastAlert = index;
		if (missionManager)
		{
			missionManager.RegisterEvent(MissionFSM.Event.DIALOG_SHOWN);
		}
	}

	public void ShowTutorial(int index)
	{
		if (showTutorials)
		{
			currentDialog = content[index];
			showButton = true;
			doGUIStuff = true;
			WindowManager.isLocked = true;
			lastAlert = index;
			if (missionManager)
			{
				missionManager.RegisterEvent(MissionFSM.Event.DIALOG_SHOWN);
			}
		}
	}

	public void OnGUI()
	{
		if (doGUIStuff)
		{
			GUI.skin = guiSkin;
			// Frees the cursor on every frame the window is open, so the button can be clicked.
			// Dismissal relocks it through WindowManager.
			Screen.lockCursor = false;
			windowRect = GUI.Window(19, windowRect, WindowFunction, string.Empty, "blank_bg");
			GUI.FocusWindow(19);
			GUI.BringWindowToFront(19);
		}
	}

	public void WindowFunction(int windowID)
	{
		if (windowID == 19)
		{
			GUILayout.BeginVertical("frame");
			GUILayout.Space(5f);
			GUILayout.BeginHorizontal();
			GUILayout.Space(50f);
			GUILayout.Box(icon, "blank_bg", new GUILayoutOption[]
			{
				GUILayout.Height(64f),
				GUILayout.Width(64f)
			});
			GUILayout.FlexibleSpace();
			GUILayout.Label(currentDialog.headingText, "title");
			GUILayout.FlexibleSpace();
			GUILayout.Box(string.Empty, "blank_bg", new GUILayoutOption[]
			{
				GUILayout.Height(64f),
				GUILayout.Width(64f)
			});
			GUILayout.Space(50f);
			GUILayout.EndHorizontal();
			GUILayout.Space(5f);
			GUILayout.Label(currentDialog.bodyText.text, "small_text");
			if (showButton)
			{
				GUILayout.Space(5f);
				GUILayout.BeginHorizontal();
				GUILayout.FlexibleSpace();

				// Return on key release also dismisses the window. The window is closed and
				// MissionFSM is told before listeners receive the shown index.
				if (GUILayout.Button(currentDialog.buttonText) || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))
				{
					doGUIStuff = false;
					WindowManager.isLocked = false;
					WindowManager.RelockCursor();
					if (missionManager)
					{
						missionManager.RegisterEvent(MissionFSM.Event.DIALOG_DONE);
					}
					TellListeners(lastAlert);
				}
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.Space(5f);
			}
			GUILayout.EndVertical();
		}
	}

	public void Main()
	{
	}

	public QuestAlert()
	{
	}
}
