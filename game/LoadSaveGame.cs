using UnityEngine;
using System.Collections;
using System.IO;

/// <summary>
/// Static state behind the save/load window. CacheFilenames must run before window 1 is drawn,
/// because the window indexes cachedFiles and reads times from saveList.
/// </summary>
[System.Serializable]
public class LoadSaveGame : MonoBehaviour
{
 	public static string saveName = string.Empty;  // empty player name is set to this
	public static bool selectLoadFile = false;
	public static bool selectSaveFile = false;
	public static string savePath = string.Empty;
	public static string pathSeparator = "/";
	/// <summary>
	/// Prefix for PlayerPrefs keys read by IntPref, FloatPref and StringPref. It stays empty until
	/// Load sets it to loadedString, so those reads then use "SAVED_" keys.
	/// </summary>
	public static string loadedFlag = string.Empty;
	public static string loadedString = "SAVED_";
	public static Vector2 scrollPosition;
	public static int fileChoice = 0;  // the index number of the user's file selected (highlighted)
	public static Vector2 dimensions;
	public static FileInfo[] cachedFiles;
	public static string saveField = string.Empty;  // empty save name forces user to choose a name
	public static Hashtable saveList;
	public static int lastFileChoice = -1;  // impossible value
	public static int lowerScrollInset = 120;
	
	
	/// <summary>
	/// Builds savePath with a trailing separator, because file names are appended directly as
	/// savePath + fileName. On a Windows player this gives USERPROFILE\My Documents\WolfQuest\, and
	/// HOME/WolfQuest/ elsewhere.
	/// </summary>
	public static void Init() 
	{
		pathSeparator = Path.DirectorySeparatorChar.ToString();
		
		if(Application.platform == RuntimePlatform.WindowsPlayer)
			savePath = System.Environment.GetEnvironmentVariable("USERPROFILE") + pathSeparator + "My Documents";
		else
			savePath = System.Environment.GetEnvironmentVariable("HOME");
		
		savePath += pathSeparator + "WolfQuest" + pathSeparator;		
		
		// make sure directory exists, or create one
		if (!Directory.Exists(savePath))
		{
			print ("CREATING SAVED GAME PATH: " + savePath);
			Directory.CreateDirectory(savePath);
		}
		
		saveName = string.Empty;  // make sure save name is blank, which forces new name to be given
	}
	
	/// <summary>
	/// For example, after Load, IntPref("Wolf Sex", 0) reads the key "SAVED_Wolf Sex". Before any
	/// Load it reads "Wolf Sex".
	/// </summary>
	public static int IntPref(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(loadedFlag + key, defaultValue);
	}

	public static float FloatPref(string key, float defaultValue)
	{
		return PlayerPrefs.GetFloat(loadedFlag + key, defaultValue);
	}

	public static string StringPref(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(loadedFlag + key, defaultValue);
	}
	
	
	
	/// <summary>
	/// Only window ID 1 draws anything. List entries, the name field and the buttons are all
	/// rebuilt every GUI pass.
	/// </summary>
	public static void WindowFunction (int windowID) 
	{	
		// this adds a window to front-and-center
		switch(windowID) {
			
		case 1:
			GUI.FocusWindow(1);
			GUI.BringWindowToFront(1);
			GUILayout.Space(30);
			scrollPosition = GUILayout.BeginScrollView(scrollPosition);
			GUILayout.BeginHorizontal();
			GUILayout.BeginVertical();
			string[] fileNames = new string[cachedFiles.Length];
			string[] timeStamps = new string[cachedFiles.Length];
				
			// show list of save game names -- matches up different length with timestamp list
			for(int i = 0; i < cachedFiles.Length; i++ ) {
				GUILayout.BeginHorizontal();								
				
				// better highlight for currently selected item
				fileNames[i] = cachedFiles[i].Name.Replace(".wolfquest", string.Empty);
				if(fileChoice == i) {
					// The selected entry only changes style, so clicking it again does nothing.
					if(GUILayout.Button(fileNames[i], "button_selected", GUILayout.Width(dimensions.x - 230))) {					
					}
				} else if(GUILayout.Button(fileNames[i], GUILayout.Width(dimensions.x - 230)))
					fileChoice = i;
					
				GUILayout.Space(15);
				timeStamps[i] = TimeForSave(cachedFiles[i].Name);
				GUILayout.Label(timeStamps[i], "small_text", GUILayout.Width(150));
				
				GUILayout.EndHorizontal();
				GUILayout.Space(5);
			}
			
			GUILayout.EndVertical();
			GUILayout.EndHorizontal();
			
			GUILayout.EndScrollView();
			GUILayout.Space(10);

			
			GUILayout.BeginHorizontal();
			if (selectSaveFile) {
				
				// Picking a different file overwrites the typed name with that file's name, so
				// typed text survives until another entry is clicked.
				if(lastFileChoice != fileChoice) {				
					saveField = cachedFiles[fileChoice].Name.Replace(".wolfquest", string.Empty);
					lastFileChoice = fileChoice;
				} else if (saveField == null && fileChoice == -1) {
					saveField = "newsave";
				}
				
				GUI.SetNextControlName("SaveText");
				// The field holds at most 32 characters.
				saveField = GUILayout.TextField(saveField,32, GUILayout.Width(dimensions.x - 230));  // placed in lowest stack, so it will have keyboard focus
				GUI.FocusControl("SaveText");

				// strip characters used for path directories
				saveField = saveField.Replace("\\","_");
				saveField = saveField.Replace("/","_");
				
				GUILayout.Space(10);
				
				// disable chatWindow keyboard capture
				if(typeof(ChatWindow) != null)
					ChatWindow.chatActive = true;

			}
			
			GUILayout.FlexibleSpace();
			// Escape counts only on KeyUp, so it fires once per press.
			if (GUILayout.Button("Cancel", GUILayout.Width(70)) || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp)) {
				Event.current.Use();  // eat the key
				selectLoadFile = false;
				selectSaveFile = false;
				
				// reenable chatWindow keyboard capture
				if(typeof(ChatWindow) != null)
					ChatWindow.chatActive = false;
				
			}
			GUILayout.Space(15);
			
			// Return loads only while the load dialog is open. This branch also takes Return away
			// from the save branch below.
			if (selectLoadFile && (GUILayout.Button("Load", GUILayout.Width(70)) || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))) {
				// Nothing happens until the player clicks an entry, since the list opens with
				// fileChoice at -1.
				if(fileChoice != -1) {
					Event.current.Use();  // eat the key
					
					// The extension is added back because fileNames had it stripped for display.
					// fileNames comes from this same pass.
					saveName = fileNames[fileChoice] + ".wolfquest";
					selectSaveFile = false;
					selectLoadFile = false;			
					
					// reenable chatWindow keyboard capture
					if(typeof(ChatWindow) != null)
						ChatWindow.chatActive = false;
	
					//we need to reset gameplay options to a default value when the game loads
					GameObject gameOptionsHolder = GameObject.Find("Options");
					if(gameOptionsHolder)
						((OptionsMenu)gameOptionsHolder.GetComponent(typeof(OptionsMenu))).ToggleGUI();
					
						
					// kill the menu
					Splash splash = (Splash)FindObjectOfType(typeof(Splash));
					if(splash)
					    splash.doGUIStuff = false;
					   
					// show the huntingbasics alert
					((QuestAlert)FindObjectOfType(typeof(QuestAlert))).ShowAlert(4);
					
					//unparent the music so that it persists between rooms
					GameObject.Find("Theme-Music").transform.parent = null;
					
				    WindowManager.ClearAll();
				    Application.LoadLevel(NetworkController.mainGameLevel);				
				}
			} else {
				// toggle save menu based on player input
				if (((selectSaveFile && GUILayout.Button("Save", GUILayout.Width(70))) || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp)) && saveField != string.Empty) {
					Event.current.Use();  // eat the key
					// The extension is appended here, so saveField never contains it.
					Save(saveField + ".wolfquest");
					selectSaveFile = false;
					selectLoadFile = false;
					
					// reenable chatWindow keyboard capture
					if(typeof(ChatWindow) != null)
						ChatWindow.chatActive = false;
				}
			}
			
			GUILayout.FlexibleSpace();
			GUILayout.EndHorizontal();
			break;
		}
	}
	
	
	/// <summary>
	/// Reads the save and positions scene objects before Load runs. Load later puts the wolf at the
	/// spawn point, so the wolf reaches its saved position only when this moves the spawn point
	/// first.
	/// </summary>
	public static void PreLoad(string fileName) 
	{
		print ("Pre-loading saved data from: " + fileName + " at " + Time.time);
		SaveGameFacade save;
		save = SaveGameFacade.ReadSave(savePath+fileName);
		Bounds boundary = new Bounds();
		Transform spawnPoint;
		
		// compute the boundaries of the save area
		GameObject fence = GameObject.Find("Outer fence 2k");
		// The Bounds starts with zero size at the spawn point, then grows to take in the four
		// fence markers.
		boundary.center = GameObject.Find("WolfPlayerSpawn").transform.position;
		boundary.Encapsulate(fence.transform.Find("Back").position);
		boundary.Encapsulate(fence.transform.Find("Front").position);
		boundary.Encapsulate(fence.transform.Find("Left").position);
		boundary.Encapsulate(fence.transform.Find("Right").position);
		
		
		if ( !FindObjectOfType(typeof(MissionFSM)) ) {
			print("Can't find Mission Manager");
		} else {
			MissionFSM.main = (MissionFSM)FindObjectOfType(typeof(MissionFSM));
		}
		
		// place all the carcasses
		foreach(SaveGameFacade.Carcass carcass in save.carcasses) {
			// Bounds is an axis-aligned box, and Contains also tests height. For example, if the
			// spawn point and markers lie between y 5 and y 20, a carcass at y 25 is not placed.
			if (boundary.Contains(carcass.location)) {
				MissionFSM.main.PlaceCarcass(carcass.location, carcass.foodValue);
			}
		}
		
		// parent wolf to spawn point, then move it to the resume position
		spawnPoint = GameObject.Find("WolfPlayerSpawn").transform;
		spawnPoint.position = save.pcData.wolf.location;
		spawnPoint.rotation = save.pcData.wolf.rotation;
	}
	
	public static void Load (string fileName) 
	{
		// Set first, so every later preference read uses the "SAVED_" keys written below.
		loadedFlag = loadedString;
		
		print ("Loading saved data from: '" + fileName + "' at " + Time.time);
		
		// open save file
		SaveGameFacade save;
		save = SaveGameFacade.ReadSave(savePath+fileName);
							
		// serve as the object parent for relocating to the saved position
		Bounds boundary = new Bounds();
		Transform spawnPoint;
				
		Physiology myWolf = (Physiology)WolfWalker.singleton.GetComponent(typeof(Physiology));
		
		// compute the boundaries of the save area
		GameObject fence = GameObject.Find("Outer fence 2k");
		boundary.center = GameObject.Find("WolfPlayerSpawn").transform.position;
		boundary.Encapsulate(fence.transform.Find("Back").position);
		boundary.Encapsulate(fence.transform.Find("Front").position);
		boundary.Encapsulate(fence.transform.Find("Left").position);
		boundary.Encapsulate(fence.transform.Find("Right").position);
		
		// parent wolf to spawn point, then move it to the load position
		spawnPoint = GameObject.Find("WolfPlayerSpawn").transform;
		// Copies the spawn point's position and rotation, which PreLoad set from the saved wolf.
		WolfWalker.singleton.transform.position = spawnPoint.position;
		WolfWalker.singleton.transform.rotation = spawnPoint.rotation;
				
		// save some data for when Player Select returns so the preferences can be updated
		var wlf = save.pcData.wolf;
		wlf.name = Lexicon.FilteredName(wlf.name);
						
		// store values to playerprefs for now. later, update the WolfWalker
		NetworkController.localWolfName = wlf.name;  // local wolf name
		// These keys are what Save reads back through the Pref helpers once loadedFlag is
		// "SAVED_", so a loaded game can be saved again with the same attributes.
		PlayerPrefs.SetString(loadedString + "Wolf Name", wlf.name);
		PlayerPrefs.SetInt(loadedString + "Wolf Sex", (int)wlf.sex);
		PlayerPrefs.SetFloat(loadedString + "Wolf Pelt R", wlf.color.r);
		PlayerPrefs.SetFloat(loadedString + "Wolf Pelt G", wlf.color.g);
		PlayerPrefs.SetFloat(loadedString + "Wolf Pelt B", wlf.color.b);
		PlayerPrefs.SetInt(loadedString + "Wolf Pelt Number", wlf.peltIndex);
		PlayerPrefs.SetFloat(loadedString + "Wolf Speed", wlf.speed);
		PlayerPrefs.SetFloat(loadedString + "Wolf Strength", wlf.strength);
		PlayerPrefs.SetFloat(loadedString + "Wolf Stamina", wlf.stamina);
		PlayerPrefs.SetFloat(loadedString + "Wolf Size", wlf.size);
			
		// apply changes to the wolf
		WolfWalker.singleton.SetupWolf();
		WolfWalker.singleton.SetStatBonuses();
				
		// restore player wolf loc and attributes
		myWolf.sex = wlf.sex;
		myWolf.creatureName = wlf.name;
		myWolf.health = wlf.health;
		myWolf.energy = wlf.energy;	
				
		// update the experience bar
		MissionFSM.main.SetExperience(save.pcData.experience);
		myWolf.experience = save.pcData.experience;
		
		// set player stats
		MissionFSM.main.SetPlayerStats(save.pcData.stats);
		
		// handle mate if detected
		if(save.pcData.mate != null) {
			
			print("Loading mate data...");
			
			// display mate meters
			((WolfMeters)GameObject.Find("Wolf Displays").GetComponent(typeof(WolfMeters))).SetMateStatus(true);
			
			// tell stranger wolf triggers we met our mate already
			StrangerWolfTrigger.SetFirstMateFound(true);
			
			var mate = save.pcData.mate;
			SaveGameFacade.Wolf mateWolf = mate.wolf;
			// An empty saved name is replaced before SetupMate receives it.
			if(mateWolf.name == string.Empty) mateWolf.name = "MyMate";  // emergency name
			
			// The mate is created at the spawn point, the same position the player wolf was given.
			GameObject mateObj = MissionFSM.main.InstantiateMate(WolfWalker.singleton.transform, spawnPoint.position);
			
			// configure systems 
			((WolfMeters)FindObjectOfType(typeof(WolfMeters))).SetMateStatus(true);
			((CompassController)FindObjectOfType(typeof(CompassController))).RegisterMate(mateObj.transform);
			WolfWalker.singleton.mate = mateObj;
			
			
			// order matters here
			Physiology matePhys = (Physiology)mateObj.GetComponent(typeof(Physiology));
			matePhys.SetupMate((Physiology)WolfWalker.singleton.GetComponent(typeof(Physiology)), mateWolf.name, mateWolf.health, mateWolf.energy);
			// After setup, a negative health value is replaced with full health.
			if(matePhys.health < 0)
				matePhys.health = matePhys.maxHealth;
			
			// configure pelts and display children
			mateWolf.name = Lexicon.FilteredName(mateWolf.name);
			((PlayerNameDisplay)mateObj.GetComponent(typeof(PlayerNameDisplay))).wolfName = mateWolf.name;
			WolfPelts matePelts = (WolfPelts)mateObj.GetComponentInChildren(typeof(WolfPelts));
			matePelts.SetPeltColor(mateWolf.color, mateObj.transform);
			matePelts.SetPeltTexture(mateWolf.peltIndex, mateObj.transform);
			mateObj.BroadcastMessage("SetMate", WolfWalker.singleton.transform);
			
						
			print ("Loaded mate: " + ((Physiology)mateObj.GetComponent(typeof(Physiology))).creatureName);
		} else {
			print("No mate found");
			((WolfMeters)GameObject.Find("Wolf Displays").GetComponent(typeof(WolfMeters))).SetMateStatus(false);
			StrangerWolfTrigger.SetFirstMateFound(false);
		}
		
		var triggers = FindObjectsOfType(typeof(StrangerWolfTrigger));
		
		// configure npc triggers to save state
		foreach(StrangerWolfTrigger trigger in triggers) {
			
			// find the npc stats associated with this pack object
			foreach(SaveGameFacade.StrangerStatistics npcStat in save.pcData.npcsMetData) {
				// if the stranger pack prefab id is the same as the saved npcmetdata, then use those counters
				if(npcStat.triggerName == trigger.npcPackPrefab.gameObject.name) {					
					trigger.SetNPCsMet(npcStat.npcsMet);
					trigger.SetDispersalThreshold(npcStat.dispersalThreshold);
				}
			}
						
		}
		
		
		// configure npcs in the scene
		foreach(SaveGameFacade.StrangerWolf stranger in save.strangerWolves) {
			// Packs are found by object name, and any stranger whose pack is not in the scene is
			// skipped.
			GameObject packObject = GameObject.Find(stranger.packName);
			if(packObject) {
				NPCPackDefinition packDef = (NPCPackDefinition)packObject.GetComponent(typeof(NPCPackDefinition));   // strays are on debugdef, found packs are on packdef
				NPCWolfDefinition npcDef = packDef.GetMemberByName(stranger.name);
				npcDef.isDead = !stranger.isAlive;
			}
		}
		
	}
	
	/// <summary>
	/// Writes savePath + fileName, with fileName including the extension.
	/// </summary>
	public static void Save (string fileName) 
	{		
		// open writable savegame, with this name
		SaveGameFacade save;
		save = SaveGameFacade.NewSave(savePath+fileName);
		
		Physiology myPhys = (Physiology)WolfWalker.singleton.GetComponent(typeof(Physiology));
		
		// create player's save area already
		save.pcData = new SaveGameFacade.PCData();
						
		// save some PC attributes
		SaveGameFacade.Wolf wolf = new SaveGameFacade.Wolf();
		wolf.location = WolfWalker.singleton.transform.position;
		wolf.rotation = WolfWalker.singleton.transform.rotation;
		wolf.sex = myPhys.sex;
		wolf.name = myPhys.creatureName;
		wolf.health = myPhys.health;
		wolf.energy = myPhys.energy;
		save.pcData.wolf = wolf;
		
		// save some other data outside loop
		save.pcData.experience = myPhys.experience;		
		
		// save some wolfquest stats -- second option is the default if the playerprefs doesn't have a key
		wolf.name = StringPref("Wolf Name", string.Empty);
		wolf.name = Lexicon.FilteredName(wolf.name);
		wolf.sex = (Sex)IntPref("Wolf Sex", 0);
		wolf.color.r = FloatPref("Wolf Pelt R", 0.5f);
		wolf.color.g = FloatPref("Wolf Pelt G", 0.5f);
		wolf.color.b = FloatPref("Wolf Pelt B", 0.5f);
		wolf.peltIndex = IntPref("Wolf Pelt Number", 0);
		wolf.speed = FloatPref("Wolf Speed", 0.5f);
		wolf.strength = FloatPref("Wolf Strength", 0.5f);
		wolf.stamina = FloatPref("Wolf Stamina", 0.5f);
		wolf.size = FloatPref("Wolf Size", 0.5f);
		
		// save player stats
		save.pcData.stats = MissionFSM.main.GetPlayerStats();
		
		// 1. create the mate object
		if(WolfWalker.singleton.mate) {
			Physiology mate = (Physiology)WolfWalker.singleton.mate.GetComponent(typeof(Physiology));
			SaveGameFacade.Wolf myMate = new SaveGameFacade.Wolf();

			myMate.location = mate.transform.position;
			myMate.rotation = mate.transform.rotation;
			myMate.sex = mate.sex;
			myMate.name = mate.creatureName;
			myMate.health = mate.health;
			myMate.energy = mate.energy;
			
			// now, cosmetics via WolfPelts attached to children
			WolfPelts matePelts = (WolfPelts)mate.GetComponentInChildren(typeof(WolfPelts));
			myMate.peltIndex = matePelts.peltIndex;
			myMate.color = matePelts.peltColor;
			
			// finally, make the savedata object
			SaveGameFacade.MateData matedata = new SaveGameFacade.MateData();
			matedata.wolf = myMate;
			save.pcData.mate = matedata;			
		}
		
		
		// 2. create each carcass
		ArrayList corpseList = new ArrayList();
		// A parented carcass stores its parent's position instead of its own.
		foreach(Carcass corpse in FindObjectsOfType(typeof(Carcass))) {
			SaveGameFacade.Carcass deadBody = new SaveGameFacade.Carcass();
			
			// store this in a list for adding to the savegame
			if(corpse.transform.parent) {
				deadBody.location = corpse.transform.parent.position;
			} else {
				deadBody.location = corpse.transform.position;
			}
			deadBody.foodValue = corpse.foodPoints;
			corpseList.Add(deadBody);
		}
		
		// finally, attach the carcasses to savegame parent
		save.carcasses = corpseList;
		
		// Stores one entry per trigger, keyed by the pack prefab's name that Load matches against.
		foreach(StrangerWolfTrigger strangerTrigger in FindObjectsOfType(typeof(StrangerWolfTrigger))) {
			// package up this StrangerWolf and it's stats
			SaveGameFacade.StrangerStatistics strangerData = new SaveGameFacade.StrangerStatistics();
			strangerData.triggerName = strangerTrigger.npcPackPrefab.gameObject.name;
			strangerData.npcsMet = strangerTrigger.GetNPCsMet();
			strangerData.dispersalThreshold = strangerTrigger.GetDispersalThreshold();
			
			save.pcData.npcsMetData.Add( strangerData );
		}
		
		
		// gather up all npcs in the scene
		var strayDefs = FindObjectsOfType(typeof(NPCPackDefinition));  // these perform well
		ArrayList strays = new ArrayList();
		foreach(NPCPackDefinition pack in strayDefs) {
			
			for(int memberIndex = 0; memberIndex < pack.packMembers.Length; memberIndex++) {
				if(!pack.packMembers[memberIndex]) {
					print("No member here!");
					continue;
				}
				
				var strangerWolf = new SaveGameFacade.StrangerWolf();
				// The pack object name and member object name are what Load uses with
				// GameObject.Find and GetMemberByName.
				strangerWolf.packName = pack.gameObject.name;
				strangerWolf.name = pack.packMembers[memberIndex].gameObject.name;
				strangerWolf.isAlive = !pack.packMembers[memberIndex].isDead;
				strays.Add(strangerWolf);
			}
			
		}
		save.strangerWolves = strays;

		save.Persist();
	}
	
	/// <summary>
	/// Keys are full file names including ".wolfquest". Values are the last write time in the "g"
	/// format (short date and time for the current culture).
	/// </summary>
	private static Hashtable GetFileList ()  
	{
		// clear any possible existing files
		saveList = null;
		saveList = new Hashtable();
		var dirInfo = new DirectoryInfo(savePath);
				
		cachedFiles = dirInfo.GetFiles("*.wolfquest");
		// Display order comes from this sorted array. Hashtable enumeration order is unspecified,
		// so SaveList returns names in no fixed order.
		System.Array.Sort(cachedFiles, new CompareFileInfo());
	    
		// fill with timestamps on creation
	    for(int i = 0; i < cachedFiles.Length; i++ ) {
	    	FileInfo file = cachedFiles[i];
	    	string fileName = file.Name;
	    	string timeStamp = file.LastWriteTime.ToString("g");
	    	saveList[fileName] = timeStamp;
	    }
	    return saveList;
	}
	
	
	// for GUI display of save options
	public static void CacheFilenames()  
	{
		// don't re-create the cache unless there's new save data to load
		if(saveList == null)
			saveList = new Hashtable();
		
		saveList = GetFileList();
		saveField = null;
		scrollPosition.x = scrollPosition.y = 0;
		fileChoice = -1;
		lastFileChoice = -1;  // definitely not a valid selection rating
	}
	
	public static ArrayList SaveList()
	{
		ArrayList retVal = new ArrayList();
	    foreach(DictionaryEntry entry in saveList) {
			retVal.Add(entry.Key);
	    }
	    return retVal;
	}
	
	public static string TimeForSave(string fileName)
	{
		// fileName must include the extension. An unknown name returns null.
		return saveList[fileName] as string;
	}
		
}// LoadSaveGame
