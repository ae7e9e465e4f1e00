/*
 * Runs the in-game options menu and saves or restores the game's controls and HUD around it. Start
 * collects the other windows and scene objects by type or by fixed name. ToggleGUI opens or closes
 * the menu: opening notes whether movement, HUD and hint were on, then turns them off; closing
 * turns back on what was noted. Either way it closes every child window and signals the mission
 * state machine. OnGUI draws the menu, and also the load/save window whenever a file picker is
 * active. OnLevelWasLoaded finishes a pending load once the main level and the player exist.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class OptionsMenu : MonoBehaviour
{
	public GUISkin guiSkin;

	public int windowWidth;

	public int windowHeight;

	private Rect windowRect;

	public int buttonHeight;

	public int buttonVSpace;

	public bool doGUIStuff;

	public QualityMenu qualityMenu;

	public QuitWindow quitWindow;

	public KeyboardLegendWindow help;

	public CreditsWindow credits;

	public ChatWindow chat;

	public StatsWindow statsPanel;

	private GameObject uiCam;

	private WolfWalker walker;

	private MissionFSM missionManager;

	private WorldMap map;

	private Camera scentCam;

	private QuestAlert dialogs;

	private int screenShotCounter;

	private CompassController compass;

	private HelpWindow textHelp;

	public bool childOpen;

	private bool controlsWereOn;

	public bool hudWasOn;

	public bool hintWasOn;

	private Rect loadSaveWindowRect;

	private Vector2 loadSaveWidthHeight;

	private string loadSaveTitle;

	public OptionsMenu()
	{
		windowWidth = 250;
		windowHeight = 290;
		windowRect = new Rect(20f, 20f, 200f, 500f);
		buttonHeight = 26;
		buttonVSpace = 2;
		doGUIStuff = false;
		screenShotCounter = 0;
		childOpen = false;
		loadSaveWidthHeight = new Vector2(550f, 350f);
	}

	public virtual void Start()
	{
		compass = (CompassController)UnityEngine.Object.FindObjectOfType(typeof(CompassController));
		dialogs = (QuestAlert)UnityEngine.Object.FindObjectOfType(typeof(QuestAlert));
		qualityMenu = (QualityMenu)GetComponent(typeof(QualityMenu));
		quitWindow = (QuitWindow)GetComponent(typeof(QuitWindow));
		// The scene must contain objects named "Chat Window", "Map Plane", "UI Camera" and "Scent
		// Camera".
		chat = (ChatWindow)GameObject.Find("Chat Window").GetComponent(typeof(ChatWindow));
		map = (WorldMap)GameObject.Find("Map Plane").GetComponent(typeof(WorldMap));
		credits = (CreditsWindow)GetComponent(typeof(CreditsWindow));
		help = (KeyboardLegendWindow)GetComponent(typeof(KeyboardLegendWindow));
		textHelp = (HelpWindow)GetComponent(typeof(HelpWindow));
		statsPanel = (StatsWindow)GetComponent(typeof(StatsWindow));
		uiCam = GameObject.Find("UI Camera");
		scentCam = (Camera)GameObject.Find("Scent Camera").GetComponent(typeof(Camera));
		missionManager = (MissionFSM)UnityEngine.Object.FindObjectOfType(typeof(MissionFSM));
		windowRect = checked(new Rect((float)((Screen.width - windowWidth) / 2), (float)((Screen.height - windowHeight) / 2), (float)windowWidth, (float)windowHeight));
		// Float arithmetic centres the 550x350 load/save window; on 1280x720 it starts at (365,
		// 185).
		loadSaveWindowRect = new Rect((float)(Screen.width / 2) - loadSaveWidthHeight.x / 2f, (float)(Screen.height / 2) - loadSaveWidthHeight.y / 2f, loadSaveWidthHeight.x, loadSaveWidthHeight.y);
		// LoadSaveGame reads the same size, so it matches this window.
		LoadSaveGame.dimensions = loadSaveWidthHeight;
	}

	public virtual void SetWolfWalker(WolfWalker ww)
	{
		walker = ww;
	}

	public virtual void Update()
	{
		// While a child window is open, the Options button does not toggle this menu.
		if (UnityEngine.Input.GetButtonDown("Options") && !childOpen)
		{
			ToggleGUI();
		}
	}

	public virtual void ToggleGUI()
	{
		// The menu will not open while another window holds the lock, but it can always close.
		if (!doGUIStuff && WindowManager.isLocked)
		{
			return;
		}
		// Toggling is blocked while a file picker is open.
		if (LoadSaveGame.selectLoadFile || LoadSaveGame.selectSaveFile)
		{
			return;
		}
		WindowManager.otherIsOpen = !WindowManager.otherIsOpen;
		// Before opening, record what is active so closing can turn it back on; each flag is set
		// only while the menu is shut.
		if (!doGUIStuff && walker && walker.enabled)
		{
			controlsWereOn = true;
		}
		if (!doGUIStuff && (uiCam.active || help.doGUIStuff))
		{
			hudWasOn = true;
		}
		if (!doGUIStuff && help.showHint)
		{
			hintWasOn = true;
		}
		else if (help.doGUIStuff && dialogs.showTutorials)
		{
			hintWasOn = true;
		}
		doGUIStuff = !doGUIStuff;
		// The lock follows the menu state, keeping other windows from opening on top of it.
		WindowManager.isLocked = doGUIStuff;
		// Chat is flipped only in networked games, so it shows or hides in step with the menu.
		if (RuntimeServices.ToBool(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
		{
			chat.doGUIStuff = !chat.doGUIStuff;
		}
		// Every toggle closes all child windows, whichever way the menu is going.
		qualityMenu.doGUIStuff = false;
		credits.doGUIStuff = false;
		help.doGUIStuff = false;
		textHelp.doGUIStuff = false;
		statsPanel.doGUIStuff = false;
		LoadSaveGame.selectLoadFile = false;
		LoadSaveGame.selectSaveFile = false;
		if (missionManager)
		{
			if (doGUIStuff)
			{
				missionManager.RegisterEvent(MissionFSM.Event.OptionsMenuOn);
			}
			else
			{
				missionManager.RegisterEvent(MissionFSM.Event.OptionsMenuOff);
			}
		}
		// Closing: restore the HUD (unless the quality settings hide it), hint and movement, then
		// clear the flags for the next opening.
		if (!doGUIStuff)
		{
			LoadSaveGame.selectLoadFile = false;
			if (hudWasOn && !qualityMenu.hideHUD)
			{
				uiCam.active = true;
				compass.ShowHideCompassCams(true);
			}
			if (hintWasOn)
			{
				help.showHint = true;
			}
			if (controlsWereOn)
			{
				walker.enabled = true;
			}
			hudWasOn = false;
			controlsWereOn = false;
			hintWasOn = false;
			WindowManager.RelockCursor();
			return;
		}
		// Opening: free the cursor, stop movement and hide the HUD cameras and hint.
		Screen.lockCursor = false;
		if (walker)
		{
			walker.enabled = false;
		}
		uiCam.active = false;
		compass.ShowHideCompassCams(false);
		help.showHint = false;
	}

	public virtual IEnumerator OnLevelWasLoaded(int lvl)
	{
		// A non-empty saveName on reaching the main level means a load is pending; afterwards the
		// name is cleared so it runs only once.
		if (lvl == NetworkController.mainGameLevel && LoadSaveGame.saveName != string.Empty)
		{
			LoadSaveGame.PreLoad(LoadSaveGame.saveName);
			// Load must wait until the player object has set WolfWalker.singleton, so the
			// coroutine yields one frame at a time until it has.
			while (!WolfWalker.singleton)
			{
				yield return 1;
			}
			MonoBehaviour.print("Loading game: " + LoadSaveGame.saveName);
			LoadSaveGame.Load(LoadSaveGame.saveName);
			LoadSaveGame.saveName = string.Empty;
			LoadSaveGame.loadedFlag = LoadSaveGame.loadedString;
		}
		else
		{
			MonoBehaviour.print("New game started with level " + lvl);
			LoadSaveGame.loadedFlag = string.Empty;
		}
	}

	public virtual void OnGUI()
	{
		if (doGUIStuff)
		{
			GUI.skin = guiSkin;
			windowRect = GUI.Window(0, windowRect, new GUI.WindowFunction(WindowFunction), "Options");
			if (LoadSaveGame.selectLoadFile || LoadSaveGame.selectSaveFile)
			{
				// selectLoadFile selects "Load Game"; otherwise the save picker is open.
				loadSaveTitle = ((!LoadSaveGame.selectLoadFile) ? "Save Game" : "Load Game");
				loadSaveWindowRect = GUI.Window(1, loadSaveWindowRect, LoadSaveGame.WindowFunction, loadSaveTitle);
				GUI.BringWindowToFront(1);
			}
		}
	}

	public virtual void WindowFunction(int windowID)
	{
		if (windowID != 0)
		{
			return;
		}
		GUILayout.Space(30f);
		if (GUILayout.Button("Resume Game"))
		{
			ToggleGUI();
		}
		GUILayout.Space((float)buttonVSpace);
		if (GUILayout.Button("New Game"))
		{
			ToggleGUI();
			// Resets to level 0 after closing the menu and removing the music object.
			UnityScript.Lang.UnityRuntimeServices.Invoke(UnityEngine.Object.FindObjectOfType(typeof(QuestAlert)), "ShowAlert", new object[1] { 4 }, typeof(MonoBehaviour));
			UnityEngine.Object.Destroy(GameObject.Find("Theme-Music"));
			Application.LoadLevel(0);
		}
		GUILayout.Space((float)buttonVSpace);
		// Load and save work only offline, with a mission manager whose load/save lock allows it
		// and no respawn in progress; otherwise greyed, inert buttons are drawn.
		if (!RuntimeServices.ToBool(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")) && missionManager && missionManager.GetLoadSaveLock() && !missionManager.GetRespawnStatus())
		{
			if (GUILayout.Button("Load Game"))
			{
				LoadSaveGame.selectLoadFile = true;
				LoadSaveGame.CacheFilenames();
			}
			GUILayout.Space((float)buttonVSpace);
			if (GUILayout.Button("Save Game"))
			{
				LoadSaveGame.selectSaveFile = true;
				LoadSaveGame.CacheFilenames();
			}
		}
		else
		{
			GUILayout.Button("Load Game", "button_disabled");
			GUILayout.Space((float)buttonVSpace);
			GUILayout.Button("Save Game", "button_disabled");
		}
		GUILayout.Space((float)buttonVSpace);
		if (!RuntimeServices.ToBool(RuntimeServices.GetProperty(NetworkController.main, "doNetworking")))
		{
			if (GUILayout.Button("Player Stats"))
			{
				// Hiding the menu this way skips ToggleGUI, so isLocked and the recorded HUD and
				// control flags stay as they were when the menu opened.
				doGUIStuff = false;
				statsPanel.ToggleGUI();
			}
		}
		else
		{
			GUILayout.Button("Player Stats", "button_disabled");
		}
		GUILayout.Space((float)buttonVSpace);
		if (GUILayout.Button("Game Settings"))
		{
			doGUIStuff = false;
			qualityMenu.doGUIStuff = true;
		}
		GUILayout.Space((float)buttonVSpace);
		if (GUILayout.Button("Interface Help"))
		{
			// Help, Credits and Quit open over the menu, which stays visible.
			help.doGUIStuff = true;
		}
		GUILayout.Space((float)buttonVSpace);
		if (GUILayout.Button("Credits"))
		{
			credits.doGUIStuff = true;
		}
		GUILayout.Space((float)buttonVSpace);
		if (GUILayout.Button("Quit Game"))
		{
			quitWindow.doGUIStuff = true;
		}
	}

	public virtual void Main()
	{
	}
}
