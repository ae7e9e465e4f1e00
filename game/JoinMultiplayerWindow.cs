/*
 * Draws a Unity immediate-mode window for joining a multiplayer game chosen from the master
 * server's host list. Open requests a fresh host list, sets private or open mode and starts a
 * connection test. While doGUIStuff is true, OnGUI draws the window each frame, and WindowFunction
 * picks one view: network error, test in progress, firewall problem, or the game list with
 * credential fields. Pressing Join hands the chosen HostData to the StartValidation coroutine,
 * which connects through NetworkController or shows a QuestAlert dialog. When StartValidation
 * raised that dialog, AlertDone reopens the window through the wasOpen flag.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class JoinMultiplayerWindow : MonoBehaviour
{
  public GUISkin				guiSkin;
  public int				windowWidth						=200;	
  public int				windowHeight					=225;	
	
  /// <summary>
  /// Placeholder only: Start replaces it with a centered rect, and GUI.Window hands back the
  /// dragged position every frame after that.
  /// </summary>
  private Rect			windowRect							=new Rect(20, 20, 200, 500);
  public int				buttonHeight					=26;	
  public int				buttonVSpace					=7;	
  /// <summary>
  /// Gates all drawing in OnGUI. Open sets it; Go Back, Join and StartValidation clear it;
  /// AlertDone restores it.
  /// </summary>
  public bool				doGUIStuff						=false;
  public MultiplayerWindow	mainMenu;
  private bool			privateFlag						=false;
  private string			windowName;
  public string			password;
  /// <summary>
  /// Index into the array from MasterServer.PollHostList, not into the visible rows; -1 means
  /// nothing is selected.
  /// </summary>
  public int				selectedGame;
  private string			instruxText;
  /// <summary>
  /// Only OnFailedToConnectToMasterServer changes this, and nothing in this class sets it back to
  /// true, so the error view stays once it appears.
  /// </summary>
  private bool				connected						=true;
  private Hashtable		roleIndexForHost					=new Hashtable();		// Index into roles array by host IP
  private ServerConnectionTester			connectionTester;
  private Vector2				scrollPosition					=Vector2.zero;
  private string			passwordMssg;
  private int				tab								=30;
  private int				buttonWidth						=200;
  private int				playerCountWidth				=60;
  private int				leaderInfoWidth					=200;
  /// <summary>
  /// Set only when StartValidation raises an alert, so AlertDone can tell its own dialogs from
  /// other dialogs.
  /// </summary>
  private bool				wasOpen							=false;
  private NetworkValidation	nw;
  public string				username;	// Used for screen name verification
  /// <summary>
  /// Caches, per host game name, either the name itself or "FILTERED" when Lexicon.ValidGameName
  /// rejects it, so each name is checked once instead of every frame; Refresh sets it to null.
  /// </summary>
  private Hashtable			filtered;
  private Hashtable			filteredPlayers;
  /// <summary>
  /// Text handed to the password TextField: asterisks on some events and the real password on
  /// others.
  /// </summary>
  private string			strPasswordMask;
  private string			maskChar					= "*";
  private string			passRemind						= String.Empty;

  public void OnFailedToConnectToMasterServer(NetworkConnectionError info)
  {
    Debug.Log("Could not connect to master server: "+info);
    connected						=false;
  }
  

  public void Start()
	{
		// Replaces any inspector-assigned value with the MultiplayerWindow on this same
		// GameObject; the Go Back buttons call its ToggleGUI.
		mainMenu					=GetComponent<MultiplayerWindow>();
    connectionTester			=(ServerConnectionTester)FindObjectOfType(typeof(ServerConnectionTester));
    ((QuestAlert)FindObjectOfType(typeof(QuestAlert))).RegisterListener(gameObject);
    // Example: on a 1024x768 screen with the 200x225 defaults, the window's top-left corner is at
    // (412, 271).
    windowRect					=new Rect((Screen.width-windowWidth)/2, (Screen.height-windowHeight)/2, windowWidth, windowHeight);		// Initial window pos: centered.
  }
  
  /// <summary>
  /// Compares against the exact text the tester shows while a test runs, and retries on every frame
  /// until that text changes.
  /// </summary>
  public void Update()
  {
    // The connection tester can stall out at the start if it's not triggered by something on screen,
    // so we're forcing it to retry if it's still stalled. I hate this.
    if (connectionTester.statusString == "Network connection test in progress...")
    	connectionTester.TestConnectionAndSetNAT(false);
  }

  // Both the open quest game and the private quest game aka invitees windows use this.
  public void Open(object thePrivateFlag)
  {
  	// Clearing first stops PollHostList in WindowFunction from showing hosts left over from an
  	// earlier request while the new list arrives.
  	MasterServer.ClearHostList();
   	MasterServer.RequestHostList(NetworkController.gameType);
  
    doGUIStuff					=true;
    privateFlag					=(bool)thePrivateFlag;
    NetworkController.privateFlag							=(bool)thePrivateFlag;
    
    if (privateFlag)
    {
      windowName				="Join a Private Multiplayer Game";
      instruxText				="Find the game you were invited to on the list. Select the game.";
      passwordMssg				="Enter the pack password you got with your invitation to the private game.";
    }
    else
    {
      windowName				="Join an Open Multiplayer Game";
      instruxText				="Select the game you want to join.";
      passwordMssg				="Enter your WolfQuest Community login. If you don't have a user account, sign up at www.community.example/bb.";
    }
    
    // Until the tester's statusString leaves the in-progress text, WindowFunction shows only the
    // test-in-progress view.
    connectionTester.TestConnectionAndSetNAT(true);
  }

  public void OnGUI ()
  {
    if (doGUIStuff)
    {
      GUI.skin					=guiSkin;
      // ID 7 must match the check in WindowFunction and the focus calls below, or nothing is drawn
      // inside the window.
      windowRect				=GUI.Window(7, windowRect, WindowFunction, windowName);
	   	GUI.FocusWindow(7);
	   	GUI.BringWindowToFront(7);
    	WindowManager.otherIsOpen		=true;				// That new window we just brung to the front? It's open.
    } 
    else 
    {
      // Runs on every frame the window is hidden, so a reopened window, including one reopened by
      // AlertDone, starts with no game selected.
      selectedGame				=-1;
    	WindowManager.otherIsOpen	=false;				// Nope, something else is open (or nothing).
    }
  }

	/// <summary>
	/// In open mode it validates the typed username and password before connecting, and on failure
	/// shows dialog 12 or 9 and sets wasOpen. In private mode it passes the pack password straight
	/// to the connection.
	/// </summary>
	public IEnumerator StartValidation(HostData selGame)
	{
    wasOpen						=false;												// If we got a dialog open last time we came to this menu, now it's 
    doGUIStuff					=false;												// gone.

		if (!privateFlag)															// Run the checker.
		{
			if (nw == null)
  			nw					=gameObject.AddComponent<NetworkValidation>();		// We need a Singleton
  		nw.Setup(username, password);
			// Suspends this coroutine until Validate2, run on the validator's own component,
			// finishes.
			yield return nw.StartCoroutine(nw.Validate2());
			if (!nw.HasValidated())
			{
				wasOpen			= true;
				((QuestAlert)FindObjectOfType(typeof(QuestAlert))).ShowDialog (12);
			}
			else if ((username != null) && (nw) && nw.IsValid())
			{
		    // Open games connect with an empty password once the community login has checked out.
		    NetworkController.StartClientConnection(selGame, String.Empty);
			}
			else
			{
				print("Invalid forum user");
				wasOpen			= true;
				((QuestAlert)FindObjectOfType(typeof(QuestAlert))).ShowDialog(9);
			}
		}
		else
		{
    	NetworkController.StartClientConnection(selGame, password);
		}
  }

	public void AlertDone (int index)
	{
		// Unlocks the cursor whether or not this window raised the dialog; only the reopen depends
		// on wasOpen.
		Screen.lockCursor=false;
	  if (wasOpen)																	//	If we opened an alert window this time, the 'doGUIStuff' var is 
	  	doGUIStuff			= true;												// false. When alert window is finished, if it was us who opened it, 
	  																				// set the Doit var to true again. (In other words, don't leave this menu. 
	  																				// Nothing really worked.)
	  wasOpen					= false;
  }


  public void WindowFunction (int windowID)
  {
    // Only the window registered in OnGUI with ID 7 is drawn; any other ID gets nothing.
    if (windowID == 7)
    {
      GUILayout.BeginVertical();
    	GUILayout.Space(30);
      
      if (!connected)
      {
     		GUILayout.BeginHorizontal();
     		GUILayout.Label("\n\nNETWORK CONNECTION ERROR!\n\nSorry, but your computer cannot get the list of available games. You may not be connected to the Internet or you may need to open UDP ports 23456 and 50001 on your router or firewall. Try quitting the game and changing your Internet connection settings.\n", "small_text");
     		GUILayout.EndHorizontal();
       
      	GUILayout.Space(20);
      
     		GUILayout.BeginHorizontal();
     		GUILayout.FlexibleSpace();
      
     		// Escape on KeyDown does the same as clicking; Event.current.Use marks the event as
     		// handled so later controls in this pass ignore it.
     		if (GUILayout.Button("Go Back", GUILayout.Width(100)) || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown))
     		{
     			Event.current.Use();
     			doGUIStuff	=false;
     			mainMenu.ToggleGUI();
     		}
      
     		GUILayout.FlexibleSpace();
     		GUILayout.EndHorizontal();
      }
      else
      {
        // Same exact-text check as in Update; the test is treated as running while this text is
        // shown.
        if (connectionTester.statusString == "Network connection test in progress...")
        {
        
      		GUILayout.Label("\n\n" + connectionTester.statusString);
      	
      		GUILayout.FlexibleSpace();
        
      		GUILayout.BeginHorizontal();
      		GUILayout.FlexibleSpace();
        
      		if (GUILayout.Button("Go Back", GUILayout.Width(80)) || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown))
      		{
       			Event.current.Use();
      			doGUIStuff	=false;
             	mainMenu.ToggleGUI();
      		}
        
      		GUILayout.FlexibleSpace();
      		GUILayout.EndHorizontal();
        }
        else if (!connectionTester.serverOK)
        {
      		GUILayout.Label("Your computer's firewall or Internet router does not seem to be set up to allow you to connect to other games. Check the WolfQuest manual or online FAQs for details on how to set up your system to host a multiplayer game.", "small_text");
      	
      		GUILayout.Space(30);
      	
      		GUILayout.Label("Here's what the problem might be: " + connectionTester.statusString, "small_text");
      	
      		GUILayout.FlexibleSpace();
        
      		GUILayout.BeginHorizontal();
      		GUILayout.FlexibleSpace();
        
      		if (GUILayout.Button("Retest Network", GUILayout.Width(150)))
        		connectionTester.TestConnectionAndSetNAT(true);
        
      		GUILayout.FlexibleSpace();
      		GUILayout.EndHorizontal();
        
      		GUILayout.Space(10);
        
      		GUILayout.BeginHorizontal();
      		GUILayout.FlexibleSpace();
        
      		if (GUILayout.Button("Go Back", GUILayout.Width(80)) || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown))
      		{
      	 		Event.current.Use();
      			doGUIStuff	=false;
             	mainMenu.ToggleGUI();
      		}
      	
      		GUILayout.FlexibleSpace();
      		GUILayout.EndHorizontal();
        }
        else
        {
        
      		GUILayout.Label(instruxText, "small_text");
      	
   			GUILayout.BeginHorizontal();
   			GUILayout.Label("Game Pack Name", GUILayout.Width(buttonWidth));
   			GUILayout.Space(20);
   			GUILayout.Label("Players", GUILayout.Width(playerCountWidth));
   			GUILayout.Label("Game Pack Leader", GUILayout.Width(leaderInfoWidth));
   			GUILayout.FlexibleSpace();
   			GUILayout.EndHorizontal();
      		GUILayout.Space(10);
      	
      		scrollPosition		=GUILayout.BeginScrollView(scrollPosition);
        	GUILayout.BeginHorizontal();
        	GUILayout.BeginVertical();
        	// Get list of games
        
     		HostData[] hosts	= MasterServer.PollHostList();
      		if (filtered == null)
      			filtered		= new Hashtable();
      		if (filteredPlayers == null)
      			filteredPlayers	= new Hashtable();

        	for (var i=0; i< hosts.Length; i++) 
        	{
        		HostData host	= hosts[i];
        		// Full games are skipped, so a game that fills up drops out of the list.
        		if (host.connectedPlayers < host.playerLimit) // Only include games with empty slots
        		{
        			if (!filtered.ContainsKey(host.gameName))
        				filtered[host.gameName]	= ((!Lexicon.ValidGameName(host.gameName))) ? "FILTERED" : host.gameName;
		        	// The private menu lists only password-protected hosts, and the open menu
		        	// lists only hosts without a password.
		        	if (privateFlag == host.passwordProtected)					// Only include games compatible with this multiplayer menu choice.
		        	{
		        		GUILayout.BeginHorizontal();
		        		var labelStyle = "small_text";
		        		// The selected row is highlighted, and clicking its button again changes
		        		// nothing.
		        		if (selectedGame==i)
			        	{
			        		labelStyle	= "small_text_hilite";
			       			if (GUILayout.Button ((string)filtered[host.gameName], "button_selected", GUILayout.Width(buttonWidth))) 
			        		{
			         		}
			        	}
			        	else
			        	{
			       			if (GUILayout.Button ((string)filtered[host.gameName], GUILayout.Width(buttonWidth))) 
			        			selectedGame=i;
			        	}
		        		GUILayout.Space(20);
		        		GUILayout.Label(host.connectedPlayers + "/" + host.playerLimit, labelStyle, GUILayout.Width(playerCountWidth));
		        		
		        		// Tokens "ML" and "FL" replace the caption so far with a prefix; other
		        		// tokens are appended with no separator. Example: "ML;Grey" gives "Male
		        		// Leader: Grey", and "A;FL;B" gives "Female Leader: B".
		        		var commentParts	= host.comment.Split(';');
		        		string leaderCaption = String.Empty;
		        		for (var j=0; j < commentParts.Length; j++)
		        		{
		        			var part	= commentParts[j];
		        			if (part == "ML") leaderCaption = "Male Leader: ";
		        			else if (part == "FL") leaderCaption = "Female Leader: ";
		        			else if (!filteredPlayers.ContainsKey(commentParts[j])) 
		        				leaderCaption	+=((!Lexicon.ValidPlayerName(commentParts[j]))) ? "FILTERED" : commentParts[j];
		        			else
		        			{
		        				leaderCaption	+= commentParts[j];
		        				filteredPlayers[commentParts[j]]	=1;
		        			}
		        		}

		        		GUILayout.Label(leaderCaption, labelStyle, GUILayout.Width(leaderInfoWidth));
		        		GUILayout.FlexibleSpace();
			       		GUILayout.EndHorizontal();
			        	GUILayout.Space(buttonVSpace);
				 	}
				}
        	}
        	GUILayout.EndVertical();
        	GUILayout.EndHorizontal();
        
      		GUILayout.EndScrollView();
           	GUILayout.Space(buttonVSpace);
         
      		// The credential fields appear only after a game is picked; otherwise flexible space
      		// pushes the buttons down.
      		if (selectedGame != -1)
      		{
         		if (privateFlag)
        		{
				      GUILayout.Label(passwordMssg, "small_text");

      				GUILayout.BeginHorizontal();
      		
				    GUILayout.Label("Pack Password:");
				    GUILayout.Space(10); 
     
				    
				    // During Repaint and MouseDown the field gets one mask character per password
				    // character. During other events it gets the plain password, so keystrokes
				    // edit the real text rather than the asterisks.
				    if ((Event.current.type == EventType.Repaint)  ||  (Event.current.type == EventType.MouseDown))
					    {
						      strPasswordMask		=String.Empty;
						      for (var c=0; c < password.Length; c++)
						  	    strPasswordMask	+=maskChar;
				      }
				      else
				      	strPasswordMask	= password;

				    // Reset so that GUI.changed afterwards reports only an edit to this TextField,
				    // which then becomes the stored password.
				    GUI.changed				=false;
				    
				    // The pack password field accepts at most 8 characters.
				    strPasswordMask				=GUILayout.TextField(strPasswordMask, 8, GUILayout.Width(95));
				    
				    if (GUI.changed)
					      password		= strPasswordMask;
				    
				    GUILayout.Space(10); 
      				GUILayout.Label(passRemind);
	                GUILayout.FlexibleSpace();

			      GUILayout.EndHorizontal(); 
      				GUILayout.Space(buttonVSpace);
        			
        		}
        		else
        		{
    		  	GUILayout.Label(passwordMssg, "small_text");
   
	      		GUILayout.BeginHorizontal();

				GUILayout.Label("Username:");
				GUILayout.Space(10); 

				// The username field accepts at most 22 characters, and the password field below
				// at most 30.
				username	= GUILayout.TextField(username, 22, GUILayout.Width(200));

				GUILayout.FlexibleSpace();
				GUILayout.Label("Password:");
				GUILayout.Space(10); 
    
				    
				// Same masking as the private-game branch: asterisks on Repaint and MouseDown, the
				// real text on other events.
				if ((Event.current.type == EventType.Repaint) || (Event.current.type == EventType.MouseDown))
				{
			      strPasswordMask		=String.Empty;
			      for (var c=0; c < password.Length; c++)
			    	    strPasswordMask	+=maskChar;
			    }
				else
					strPasswordMask	= password;

				GUI.changed				=false;
				    
				strPasswordMask				=GUILayout.TextField(strPasswordMask, 30, GUILayout.Width(100));
				    
				if (GUI.changed)
				    password		= strPasswordMask;
				    
				GUILayout.FlexibleSpace();
				GUILayout.EndHorizontal();
				GUILayout.Space(buttonVSpace);
			}
      		}
        	else
          	GUILayout.FlexibleSpace();
        
      		GUILayout.BeginHorizontal();
      		GUILayout.FlexibleSpace();
        
      		if (GUILayout.Button("Go Back", GUILayout.Width(80)) || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyDown))
      		{
       			Event.current.Use();
       			doGUIStuff	=false;
            	mainMenu.ToggleGUI();
      		}
       		GUILayout.Space(10);
      
      		// Drawn with a disabled style; its click result is ignored.
      		if(selectedGame==-1)
		        GUILayout.Button ("Join Selected Game", "button_disabled");
      		else if(GUILayout.Button ("Join Selected Game") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyDown))
      		{
        		// An empty password blocks the join and sets passRemind, which the private-game
        		// password row draws next to its field.
        		if (password == String.Empty)
					passRemind	= "<-- Don't forget to enter your password!";
				else
					{
	      			Event.current.Use();
	      			doGUIStuff	=false;
	      		
					// Both hosts lookups use the PollHostList index held in selectedGame, so they
					// get the row the player clicked in this frame.
					NetworkController.gameName	=hosts[selectedGame].gameName;
  					StartCoroutine(StartValidation(hosts[selectedGame]));
				}
      		}
        		GUILayout.Space(10);
			    // Sends a new request and sets filtered to null so the game names in the new list
			    // are checked again.
			    if(GUILayout.Button ("Refresh", GUILayout.Width(80)))
			    		{
				   			MasterServer.ClearHostList();
				   			MasterServer.RequestHostList(NetworkController.gameType);
				   			roleIndexForHost = new Hashtable();
				   			filtered=null;
				   			// The new list may not hold the selected game at the same index.
				   			selectedGame=-1;
			    }
        	GUILayout.FlexibleSpace();

      		GUILayout.EndHorizontal();
        }
      }	// end else
     // Closes the vertical group opened at the top, which wraps every view.
     GUILayout.EndVertical();
    }
  }
}
