/*
 * Shows a keyboard-controls window that the Help button toggles, and a small "?" hint box while it
 * is closed. Start picks the single- or multiplayer graphic, fits the window to the screen,
 * registers with the quest alert object and starts a timed compass tutorial. ToggleGUI opens and
 * closes the window. It sets the shared WindowManager lock, notifies the mission controller, hides
 * or restores the HUD and compass cameras, and unlocks or relocks the cursor. The "More Help"
 * button hands over to the HelpWindow on the same object.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class KeyboardLegendWindow : MonoBehaviour
{
	public GUISkin guiSkin;
	public int screenBorder = 10;
	
	private Rect windowRect = new Rect(20, 20, 500, 300);
	public int buttonHeight = 26;
	public int buttonVSpace = 7;
	
	private HelpWindow help;
	private ChatWindow chat;
	private QuestAlert dialogs;
	
	public float imageWidth;
	public float imageHeight;
	private Vector2 graphicDim;
	
	public bool showHint = false;
	
	private MissionFSM missionManager;
	
	private GameObject uiCam;
	private GameObject scentCam;
	
	public float compassHintDelay = 90.0f;
	
	private bool hudWasOn = false;
	
	public bool doGUIStuff = false;
	
	public void Start()
	{					
		// ALTERNATIVE GRAPHIC FOR MULTIPLAYER
		if(NetworkController.main.doNetworking)
		{
			// Normal and hover get the same texture, so the graphic does not change under the
			// mouse.
			guiSkin.customStyles[28].normal.background = (Texture2D) Resources.Load("keyboard_multiplayer");
			guiSkin.customStyles[28].hover.background = (Texture2D) Resources.Load("keyboard_multiplayer");
		}
		
		else
		{
			guiSkin.customStyles[28].normal.background = (Texture2D) Resources.Load("keyboard_singleplayer");
			guiSkin.customStyles[28].hover.background = (Texture2D) Resources.Load("keyboard_singleplayer");
		}
		scentCam = GameObject.Find("Scent Camera");
		uiCam = GameObject.Find("UI Camera");
		
		// Store references to other GUI windows
		chat = (ChatWindow) FindObjectOfType(typeof(ChatWindow));
		missionManager = (MissionFSM) FindObjectOfType(typeof(MissionFSM));
		help = (HelpWindow) GetComponent(typeof(HelpWindow));
		dialogs = (QuestAlert) FindObjectOfType(typeof(QuestAlert));
		
		// With a 1280-pixel screen, border 10 and padding 8, the width is 1280 - 36 = 1244. It is
		// then capped at imageWidth, and the height keeps the image's aspect ratio.
		graphicDim.x = Screen.width - (screenBorder + guiSkin.GetStyle("window").padding.left) * 2;
		// make the graphic stay at native resolution on screens larger than it
		graphicDim.x = Mathf.Min(graphicDim.x, imageWidth);
		graphicDim.y = graphicDim.x * (imageHeight / imageWidth);
		// now figure out window bounds
		int winW = (int) (graphicDim.x + guiSkin.GetStyle("window").padding.left);
		// The 90 extra pixels leave room for the label and buttons below the graphic.
		int winH = (int) (graphicDim.y + 90);
		windowRect = new Rect((Screen.width - winW) / 2, (Screen.height - winH) / 2, winW, winH);
		
		// dialogs is dereferenced here, so a QuestAlert must exist in the scene when Start runs.
		dialogs.RegisterListener(gameObject);
		
		StartCoroutine(ShowCompassHint());
	}
	
	// Tell the tutorial window to display the compass tutorial once the player has
	// been in the game a bit
	public IEnumerator ShowCompassHint() 
	{		
		yield return new WaitForSeconds(compassHintDelay);
		
		// System will break if this gets called before the mission controller exists
		if(!missionManager.GetSocialActive())
			dialogs.ShowTutorial(8);	
	}
	
	
	public void AlertDone(int index)
	{
		// The hint appears and the window opens only after alerts 0 or 3, and only while tutorials
		// are enabled.
		if(index == 0 || index == 3)
			if(dialogs.showTutorials)
			{
				showHint = true;
				ToggleGUI();
			}
	}
	
	public void Update() 
	{
		if(Input.GetButtonDown("Help")) ToggleGUI();
	}
	
	public void ToggleGUI()
	{
		// Opening is refused while chat is active or another window holds the lock. Closing is
		// always allowed.
		if(!doGUIStuff && (ChatWindow.chatActive || WindowManager.isLocked)) return;			
		
		// The HUD state is remembered, so closing restores the cameras only if they were visible
		// before.
		if(!doGUIStuff && uiCam.active) hudWasOn = true;
		
		doGUIStuff = !doGUIStuff;
		WindowManager.isLocked = doGUIStuff;
		
		// Let the mission controller know this window is open, but only send the message
		// if the options window is NOT open
		if(missionManager && !((OptionsMenu) FindObjectOfType(typeof(OptionsMenu))).doGUIStuff)
		{
			// An OptionsMenu must exist in the scene, because its doGUIStuff is read without a
			// null check.
			if(doGUIStuff) missionManager.RegisterEvent(MissionFSM.Event.OUTPUT_TOGGLED_ON);
			else missionManager.RegisterEvent(MissionFSM.Event.OUTPUT_TOGGLED_OFF);
		}
		
		if(doGUIStuff)
		{
			showHint = false;
			
			// When another window is open, the cameras are left alone, so that window keeps
			// control of them.
			if(!WindowManager.otherIsOpen)
			{
				uiCam.active = false;
				((CompassController) FindObjectOfType(typeof(CompassController))).ShowHideCompassCams(false);
			}
			
			WindowManager.UnlockCursor();
		}
		
		else
		{
			// Reopen the hint window
			if(!WindowManager.otherIsOpen)
			{
				showHint = true;
				if(hudWasOn)
				{
					uiCam.active = true;
					((CompassController) FindObjectOfType(typeof(CompassController))).ShowHideCompassCams(true);
				}
			}
			hudWasOn = false;
			
			WindowManager.RelockCursor();						
		}
	}
	
	public void OnGUI()
	{
		if(doGUIStuff)
		{
			GUI.skin = guiSkin;
			// ID 33 must match the check in WindowFunction. Focusing and raising it every frame
			// keeps it above other windows.
			windowRect = GUI.Window(33, windowRect, WindowFunction, "Basic Keyboard Controls");
			
			GUI.FocusWindow(33);
			GUI.BringWindowToFront(33);
		}
		
		// This down here draws the little "?" hint poiint
		
		else if(!WindowManager.otherIsOpen && dialogs.showTutorials && showHint)
		{
			GUI.skin = guiSkin;
			
			GUILayout.BeginArea(new Rect(Screen.width * 0.05f, 5, 165, 45));
			GUILayout.Box("Press \"?\"\nfor control help", "plain_box");
			GUILayout.EndArea();
		}
	}
	
	// Make the contents of the window
	public void WindowFunction (int windowID) 
	{	
		if(windowID != 33) return;
		
		// The empty box draws the keyboard_legend style's background at the size computed in
		// Start.
		GUILayout.Box(string.Empty, "keyboard_legend", GUILayout.Width(graphicDim.x), GUILayout.Height(graphicDim.y));
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		GUILayout.Label("To hide the onscreen help hint, press ESC, \"Game Settings\", and uncheck \"Show Tutorials.\"", "small_text");
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(buttonVSpace);
		
		GUILayout.BeginHorizontal();
		GUILayout.FlexibleSpace();
		
		if(GUILayout.Button("Close", GUILayout.Width(60)))
		{
			ToggleGUI();	
		}
		
		GUILayout.Space(10);
		
		if(GUILayout.Button("More Help"))
		{
			// This bypasses ToggleGUI, so the lock, cursor and camera state stay as they are for
			// the help window.
			doGUIStuff = false;
			help.doGUIStuff = true;			
			((OptionsMenu) FindObjectOfType(typeof(OptionsMenu))).childOpen = false;
		}
		GUILayout.FlexibleSpace();
		GUILayout.EndHorizontal();
		
		GUILayout.Space(5);
	}
}
