/*
 * Shows a centered, draggable window with the player wolf's profile and a scrollable table of
 * lifetime counts, and lets the player name a mate. ToggleGUI takes a snapshot of the counts from
 * MissionFSM.main when the window opens, so those numbers stay fixed while it is open. The profile
 * column is read live on every GUI pass from the WolfMeters on "Wolf Displays", which Start looks
 * up. Start must therefore run before the window is drawn. Pressing Done or Return closes the
 * window through ToggleGUI and hands control back to the OptionsMenu on the same object.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class StatsWindow : MonoBehaviour
{
	public GUISkin guiSkin;

	public Vector2 dimensions;

	private Rect windowRect;

	public int buttonVSpace;

	public bool doGUIStuff;

	public OptionsMenu mainMenu;

	private WolfMeters wolfPointer;

	/// <summary>
	/// Row labels for the stats table. They pair by index with statValues, so their order must
	/// match the Add calls in ToggleGUI, and there must be no more labels than values (ten of
	/// each).
	/// </summary>
	public string[] statStrings;

	private ArrayList statValues;

	private SaveGameFacade.WolfStats stats;

	private string gameTime;

	private Vector2 scrollPosition;

	private string mateName;

	public StatsWindow()
	{
		dimensions = new Vector2(600f, 400f);
		buttonVSpace = 7;
		doGUIStuff = false;
		statStrings = new string[10]{ "Elk Hunts", "Cow Elk Killed", "Bull Elk Killed", "Coyotes Killed", "Hares Killed", "Carcasses Fed On", "Times Died", "Griz Defeated", "Strangers Survived", "Dispersal Encounters" };
		statValues = new ArrayList();
		stats = new SaveGameFacade.WolfStats();
		scrollPosition = Vector2.zero;
		mateName = string.Empty;
	}

	public void Start()
	{
		mainMenu = (OptionsMenu)GetComponent(typeof(OptionsMenu));
		wolfPointer = (WolfMeters)GameObject.Find("Wolf Displays").GetComponent(typeof(WolfMeters));
		// Computed once here, not on resize. For example, on a 1280x720 screen with 600x400
		// dimensions the window starts at x 340, y 160.
		windowRect = new Rect(Screen.width / 2 - dimensions.x / 2f, Screen.height / 2 - dimensions.y / 2f, dimensions.x, dimensions.y);
	}

	public void ToggleGUI()
	{
		if (!doGUIStuff)
		{
			// The snapshot is taken only on opening, so stats that change while the window is
			// visible show up only after it is reopened.
			stats = MissionFSM.main.GetPlayerStats();
			statValues = new ArrayList();
			statValues.Add(stats.elkHunts);
			statValues.Add(stats.cowElkKilled);
			statValues.Add(stats.bullElkKilled);
			statValues.Add(stats.coyotesKilled);
			statValues.Add(stats.haresKilled);
			statValues.Add(stats.carcassesFed);
			statValues.Add(stats.deaths);
			statValues.Add(stats.grizzliesChasedAway);
			statValues.Add(stats.strangerWolfSurvivals);
			statValues.Add(stats.dispersalMateEncounters);
			// Rounds up to whole seconds before formatting, so 3725.2 seconds becomes 3726 and
			// displays as "01:02:06".
			gameTime = TimeSpan.FromSeconds(Mathf.Ceil(stats.timeInGame)).ToString();
			doGUIStuff = true;
		}
		else
		{
			doGUIStuff = false;
		}
		// Tells the options menu whether this child window is open, after every toggle in either
		// direction.
		mainMenu.childOpen = doGUIStuff;
	}

	public void OnGUI()
	{
		if (doGUIStuff)
		{
			GUI.skin = guiSkin;
			// GUI.Window returns the rectangle after any drag, so it is stored back to keep the
			// new position. The fixed id 16 must match the focus calls below and the check in
			// WindowFunction.
			windowRect = GUI.Window(16, windowRect, WindowFunction, "Your Wolf Stats");
			GUI.FocusWindow(16);
			GUI.BringWindowToFront(16);
		}
	}

	public void WindowFunction(int windowID)
	{
		if (windowID != 16)
		{
			return;
		}
		// The profile is built as two side-by-side columns, one for labels and one for values.
		// Each label row must have a value row in the same order, or the two columns stop lining
		// up.
		GUILayout.Space(40f);
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical(GUILayout.Width(dimensions.x / 2f - 30f));
		GUILayout.BeginHorizontal();
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Wolf Name:");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Sex:");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Experience Points:");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		if (WolfWalker.singleton.mate)
		{
			GUILayout.Label("Mate Name:");
		}
		else
		{
			GUILayout.Label("Has a Mate:");
		}
		GUILayout.EndHorizontal();
		if (WolfWalker.singleton.mate)
		{
			// This 7-pixel gap is added only when a mate exists, which is when a text field rather
			// than a plain label sits beside the mate row.
			GUILayout.Space(7f);
		}
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Strength:");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Stamina:");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Speed:");
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("Time in Game:");
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.Space(10f);
		GUILayout.BeginVertical();
		GUILayout.BeginHorizontal();
		GUILayout.Label((string)wolfPointer.GetName());
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(string.Empty + wolfPointer.phys.sex);
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		// The "{0,0}" format gives a field width of zero, so the experience value prints with
		// default formatting and no padding.
		GUILayout.Label(string.Format("{0,0}", wolfPointer.phys.experience));
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		if (WolfWalker.singleton.mate)
		{
			GUI.SetNextControlName("MateText");
			// The mate name is limited to 8 characters. Keyboard focus is forced onto this field
			// on every GUI pass while a mate exists.
			mateName = GUILayout.TextField(mateName, 8, GUILayout.Width(90f));
			GUI.FocusControl("MateText");
		}
		else
		{
			GUILayout.Label("NO");
		}
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		// Strength is shown as initial bite damage plus sustained damage per second, to one
		// decimal place.
		GUILayout.Label(string.Format("{0:0.0}", wolfPointer.walker.initialBiteDamage + wolfPointer.walker.sustainedDamagePerSecond));
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		// Stamina is shown as a percentage reduction from the modifier. A modifier of 0.85
		// displays as 15.0, and 1.0 displays as 0.0.
		GUILayout.Label(string.Format("{0:0.0}", (wolfPointer.phys.staminaEnergyModifier - 1f) * -100f));
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(string.Format("{0:0.0}", wolfPointer.GetSpeed()));
		GUILayout.EndHorizontal();
		GUILayout.BeginHorizontal();
		GUILayout.Label(gameTime);
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.EndVertical();
		GUILayout.BeginVertical();
		scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Height(140f));
		GUILayout.BeginVertical();
		for (int i = 0; i < statStrings.Length; i = checked(i + 1))
		{
			GUILayout.BeginHorizontal();
			GUILayout.FlexibleSpace();
			// "small_text" is a style name looked up in the window's GUISkin.
			GUILayout.Label(statStrings[i] + ":", "small_text");
			GUILayout.Space(10f);
			GUILayout.Label(statValues[i] + string.Empty, "small_text");
			GUILayout.Space(10f);
			GUILayout.EndHorizontal();
		}
		GUILayout.EndVertical();
		GUILayout.EndScrollView();
		GUILayout.EndVertical();
		GUILayout.EndHorizontal();
		GUILayout.Space((float)buttonVSpace);
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		// Return counts only on key-up. Use() consumes the event so other GUI code on the same
		// pass does not handle it again.
		if (GUILayout.Button("Done", GUILayout.Width(60f)) || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))
		{
			Event.current.Use();
			if (WolfWalker.singleton.mate)
			{
				// The name is accepted only if the filter leaves it unchanged. Otherwise the field
				// is replaced with the filtered text and the window stays open, so a second Done
				// press is needed.
				if (mateName == Lexicon.FilteredName(mateName))
				{
					// The name is written both to the mate's Physiology creatureName and to its
					// PlayerNameDisplay wolfName.
					RuntimeServices.SetProperty(WolfWalker.singleton.mate.GetComponent(typeof(Physiology)), "creatureName", mateName);
					RuntimeServices.SetProperty(WolfWalker.singleton.mate.GetComponent(typeof(PlayerNameDisplay)), "wolfName", mateName);
					// Setting the menu's flag before ToggleGUI reopens the options menu as this
					// window closes.
					mainMenu.doGUIStuff = true;
					ToggleGUI();
				}
				else
				{
					mateName = Lexicon.FilteredName(mateName);
				}
			}
			else
			{
				mainMenu.doGUIStuff = true;
				ToggleGUI();
			}
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
	}

	public void Main()
	{
	}
}
