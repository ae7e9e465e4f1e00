/*
 * Runs the dialog for hosting a multiplayer game, opened through Open with a boxed bool that picks
 * a private game with a pack password or an open one. Open starts a network connection test, and
 * WindowFunction shows one of three states from ServerConnectionTester: test in progress, host not
 * reachable with a retest button, or the entry form. Start Game checks the password and filters
 * both names through Lexicon, then runs StartValidation. StartValidation hides the window and
 * either starts the server directly for a private game or first checks the forum login for an open
 * one. When that check fails, a QuestAlert dialog is shown and wasOpen lets AlertDone bring the
 * window back.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class StartMultiplayerWindow : UnityEngine.MonoBehaviour
{
    public UnityEngine.GUISkin guiSkin;

    //gui stuff
    public int windowWidth = 200;
    public int windowHeight = 225;
    /// <summary>
    /// Placeholder until Start replaces it with a windowWidth by windowHeight rect centered on
    /// screen.
    /// </summary>
    private Rect windowRect = new Rect(20, 20, 200, 500);
    public int buttonHeight = 26;
    public int buttonVSpace = 7;

    public bool doGUIStuff = false;

    public MultiplayerWindow mainMenu;

    /// <summary>
    /// True for a private game: the pack password is asked for and the forum login is skipped. Open
    /// also copies it to NetworkController.privateFlag.
    /// </summary>
    private bool privateFlag = false;
    private string windowName;
    private string privateLabelText;

    //server variables
    public string gameName;
    public string hostName;
    /// <summary>
    /// Holds the forum password in an open game and the pack password in a private one; Open clears
    /// it, and only the private case passes it to StartServer.
    /// </summary>
    public string password;
    public string username;
    /// <summary>
    /// Selected slot of the player-count toolbar, 0 to 3 for the four labels in playerNumStrings.
    /// </summary>
    private int playerIndex = 0;
    public int maxPlayers = 2;
    private string[] playerNumStrings = { "2", "3", "4", "5" };

    private ServerConnectionTester connectionTester;
    private string passwordMssg = "Enter your WolfQuest Community login. If you don't have a user account, sign up at www.community-forum.example/bb.";
    private Vector2 scrollPosition = Vector2.zero;
    /// <summary>
    /// Set when a failed validation hid the window, so AlertDone knows to show it again.
    /// </summary>
    private bool wasOpen = false;
    private string passRemind = string.Empty;
    /// <summary>
    /// Text placed in a password field: a row of maskChar while painting or clicking, the real
    /// password on every other event.
    /// </summary>
    private string strPasswordMask = null; 
    private string maskChar = "*";
    /// <summary>
    /// Created on the first open-game validation and reused after that.
    /// </summary>
    private NetworkValidation nw = null;


    public void Start()
    {
        mainMenu = (MultiplayerWindow)GetComponent(typeof(MultiplayerWindow));
        // Update and WindowFunction read this tester every frame, so a ServerConnectionTester must
        // exist in the scene; the QuestAlert found next is sent this game object through
        // RegisterListener.
        this.connectionTester = (ServerConnectionTester)UnityEngine.Object.FindObjectOfType(typeof(ServerConnectionTester));
        ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).SendMessage("RegisterListener", this.gameObject);
        // Integer division centers the window: on 1024x768 with the default size it sits at x 412,
        // y 271.
        this.windowRect = new UnityEngine.Rect((UnityEngine.Screen.width - this.windowWidth) / 2, (UnityEngine.Screen.height - this.windowHeight) / 2, this.windowWidth, this.windowHeight);
    }

    public void Update()
    {
        // While the tester reports the exact in-progress text, the test call is repeated each
        // frame with false; if that wording changes, this match fails.
        if (this.connectionTester.statusString == "Network connection test in progress...")
        {
            connectionTester.TestConnectionAndSetNAT(false);
        }
    }

    public void Open(object thePrivateFlag)
    {
        this.doGUIStuff = true;
        // Cleared on every open so no earlier password carries over.
        this.password = string.Empty;
        // Throws InvalidCastException unless thePrivateFlag holds a bool.
        this.privateFlag = (bool)thePrivateFlag;
        NetworkController.privateFlag = (bool)thePrivateFlag;
        if (this.privateFlag)
        {
            this.windowName = "Start a Private Multiplayer Game";
            this.privateLabelText = "Give the pack password you enter here to other players to allow them to join this game.";
        }
        else
        {
            this.windowName = "Start an Open Multiplayer Game";
            this.privateLabelText = string.Empty;
        }
        // Each open starts a fresh connection test, whose status WindowFunction then reads.
        connectionTester.TestConnectionAndSetNAT(true);
    }

    public void OnGUI()
    {
        if (this.doGUIStuff)
        {
            UnityEngine.GUI.skin = this.guiSkin;
            this.windowRect = UnityEngine.GUI.Window(8, this.windowRect, new UnityEngine.GUI.WindowFunction(this.WindowFunction), this.windowName);
            // Focus and front order are reapplied each frame so the dialog stays on top.
            UnityEngine.GUI.FocusWindow(8);
            UnityEngine.GUI.BringWindowToFront(8);
            // Marks another window as open while this dialog shows; the else branch clears the
            // mark.
            WindowManager.otherIsOpen = true;
        }
        else
        {
            // While closed, the game name is reloaded from preferences (default Your pack name)
            // and the host name from NetworkController every frame, so unsaved edits are dropped
            // and the next open shows current values.
            this.gameName = PlayerPrefs.GetString("Network Game Name", "Your pack name");
            this.hostName = NetworkController.localWolfName;
            WindowManager.otherIsOpen = false;
        }
    }


    /// <summary>
    /// Runs as a coroutine, started by Start Game, because it waits for NetworkValidation.Validate2
    /// to finish. The window is hidden first, and wasOpen is set only on a failure so that
    /// AlertDone can restore it.
    /// </summary>
    public IEnumerator StartValidation()
    {
        wasOpen = false;
        doGUIStuff = false;
        if (!privateFlag)
        {
            // setup an instance of the validation class to validate this user
            if (nw == null)
                nw = (NetworkValidation)gameObject.AddComponent(typeof(NetworkValidation));
            nw.Setup(username, password);
            // Suspends here until the Validate2 coroutine on the validation component has
            // finished.
            yield return nw.StartCoroutine(nw.Validate2());
            // A check that did not complete shows alert 12; a completed check that rejects the
            // login, or a null username, shows alert 9.
            if (!nw.HasValidated())
            {
                wasOpen = true;
                ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).SendMessage("ShowDialog", 12);
            }
            else if (!(username == null) && nw && (nw.IsValid()))
            {
                // Open games start with an empty server password; the forum password was used only
                // for validation.
                NetworkController.StartServer(gameName, maxPlayers, string.Empty);
            }
            else
            {
                print("Invalid forum user");
                wasOpen = true;
                ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).SendMessage("ShowDialog", 9);
            }
        }
        else
        {
            // Private games skip the forum check and use the entered pack password as the server
            // password.
            NetworkController.StartServer(gameName, maxPlayers, this.password);
        }
        yield return null;
    }

    public void AlertDone(int index)
    {
        // Unlocks the cursor, then reopens the dialog only if a failed validation closed it;
        // wasOpen is cleared either way, so a later alert does not reopen it.
        Screen.lockCursor = false;
        if (wasOpen)
            doGUIStuff = true;

        wasOpen = false; //user has indicated they're done with the previous dialog.
    }

    // Make the contents of the window
    public void WindowFunction(int windowID)
    {
        GUILayout.Space(30);
        if (windowID == 8)
        {
            // Picks one of three states from the tester: the exact in-progress text, serverOK
            // false, or ready for the form.
            if (this.connectionTester.statusString == "Network connection test in progress...")
            {
                GUILayout.Label("\n\n" + this.connectionTester.statusString);
                GUILayout.FlexibleSpace();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                // Escape counts only on KeyUp, and Use consumes the event so other GUI code this
                // frame does not act on it. Going back hides this dialog and toggles the
                // MultiplayerWindow GUI.
                if (GUILayout.Button("Go Back", GUILayout.Width(80)) || (Event.current.keyCode == KeyCode.Escape && (Event.current.type == EventType.KeyUp)))
                {
                    Event.current.Use();
                    this.doGUIStuff = false;
                    this.mainMenu.ToggleGUI();
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
            else if (!this.connectionTester.serverOK)
            {
                GUILayout.Label("You may not be connected to the Internet or your computer's firewall or Internet router does not seem to be set up to allow other players to connect to your game. Check the WolfQuest manual or online FAQs for details on how to set up your system to host a multiplayer game.", "small_text");
                GUILayout.Space(30);
                GUILayout.Label("Here's what the problem might be: " + this.connectionTester.statusString, "small_text");
                GUILayout.FlexibleSpace();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Retest Network", GUILayout.Width(150)))
                {
                    // Reruns the connection test the same way Open does.
                    this.connectionTester.TestConnectionAndSetNAT(true);
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(10);
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Go Back", GUILayout.Width(80)) || (Event.current.keyCode == KeyCode.Escape && (Event.current.type == EventType.KeyUp)))
                {
                    Event.current.Use();
                    this.doGUIStuff = false;
                    this.mainMenu.ToggleGUI();
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
            else
            {
                // server OK
                GUILayout.Label("The game name and your wolf's name will appear on the list of available games. Inappropriate names will be blocked. " + privateLabelText + " You will be the pack leader of this game.", "small_text");
                GUILayout.Space(this.buttonVSpace);
                GUILayout.BeginHorizontal();
                GUILayout.Label("Game Name (no spaces):");
                GUILayout.Space(10);
		        // Capped at 16 characters; its content is checked only when Start Game runs
		        // Lexicon.ValidGameName.
		        this.gameName = GUILayout.TextField(this.gameName, 16, GUILayout.Width(165));

                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(this.buttonVSpace);
                GUILayout.BeginHorizontal();
                GUILayout.Label("Your Wolf Name:");
                GUILayout.Space(10);
                // The host name is shown read-only in yellow, and the color is set back to white
                // after the row.
                GUI.color = Color.yellow;
                GUILayout.Label(this.hostName);
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(this.buttonVSpace);
                GUI.color = Color.white;
                if (!this.privateFlag)
                {
                    GUILayout.Label(this.passwordMssg, "small_text");
                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Username:");
                    GUILayout.Space(10);
                    
                    this.username = GUILayout.TextField(this.username, 22, GUILayout.Width(200));
                    GUILayout.FlexibleSpace();
                    GUILayout.Label("Password:");
                    GUILayout.Space(10);

                    // Painting and clicks see a mask of equal length, while key events see the
                    // real text, so typing edits the password itself. With password abc, a repaint
                    // shows three asterisks; a key event for d gets abc, the field returns abcd,
                    // and that is copied back.
                    if (Event.current.type == EventType.Repaint || Event.current.type == EventType.MouseDown)
                    {
                        this.strPasswordMask = string.Empty;
                        for (int i = 0; i < this.password.Length; i++)
                        {
                            this.strPasswordMask = this.strPasswordMask + this.maskChar;
                        }
                    }
                    else
                    {
                        this.strPasswordMask = this.password;
                    }
                    // Resetting GUI.changed just before the field makes it report only an edit
                    // made in this field.
                    GUI.changed = false;
                    this.strPasswordMask = GUILayout.TextField(this.strPasswordMask, 30, GUILayout.Width(100));
                    if (GUI.changed)
                    {
                        this.password = this.strPasswordMask;
                    }
                    GUILayout.EndHorizontal();
                    GUILayout.Space(this.buttonVSpace);
                }
                GUILayout.BeginHorizontal();
                GUILayout.Label("How Many Players (including yourself):");
                GUILayout.Space(10);
                this.playerIndex = GUILayout.Toolbar(this.playerIndex, this.playerNumStrings, GUILayout.Width(160));
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
                GUILayout.Space(this.buttonVSpace);
                if (this.privateFlag)
                {
                    GUILayout.BeginHorizontal();
                    GUILayout.Label("Pack Password:");
                    GUILayout.Space(10);
                    // Same masking as the forum password, but the pack password field takes at
                    // most 8 characters.
                    if (Event.current.type == EventType.Repaint || Event.current.type == EventType.MouseDown)
                    {
                        this.strPasswordMask = string.Empty;
                        for (int i = 0; i < this.password.Length; i++)
                        {
                            this.strPasswordMask = this.strPasswordMask + this.maskChar;
                        }
                    }
                    else
                    {
                        this.strPasswordMask = this.password;
                    }
                    GUI.changed = false;
                    this.strPasswordMask = GUILayout.TextField(this.strPasswordMask, 8, GUILayout.Width(95));
                    if (GUI.changed)
                    {
                        this.password = this.strPasswordMask;
                    }
                    GUILayout.Space(10);
                    // Shows the reminder that Start Game sets when the password was empty.
                    GUILayout.Label(this.passRemind);
                    GUILayout.FlexibleSpace();
                    GUILayout.EndHorizontal();
                }
                GUILayout.FlexibleSpace();
                GUILayout.BeginHorizontal();
                GUILayout.FlexibleSpace();
                if (GUILayout.Button("Go Back", GUILayout.Width(80)) || (Event.current.keyCode == KeyCode.Escape && (Event.current.type == EventType.KeyUp)))
                {
                    Event.current.Use();
                    this.doGUIStuff = false;
                    this.mainMenu.ToggleGUI();
                }
                GUILayout.Space(10);
                // A Return key release also triggers Start Game.
                if (GUILayout.Button("Start Game") || (Event.current.keyCode == KeyCode.Return && (Event.current.type == EventType.KeyUp)))
                {
                    if (this.password == string.Empty)
                        this.passRemind = "<-- Don't forget to enter your password!";
                    else
                        this.passRemind = string.Empty;

                    // A name that fails Lexicon is replaced with FILTERED NAME, which then blocks
                    // the start below.
                    this.gameName = !Lexicon.ValidGameName(this.gameName) ? "FILTERED NAME" : this.gameName;
                    this.hostName = !Lexicon.ValidPlayerName(this.hostName) ? "FILTERED NAME" : this.hostName;

                    if (this.password != string.Empty && (this.gameName != "FILTERED NAME") && (this.hostName != "FILTERED NAME" ))
                    {
                        // The game name is saved only after all checks pass, so OnGUI reloads this
                        // value on later opens.
                        PlayerPrefs.SetString("Network Game Name", this.gameName);
                        this.maxPlayers = this.playerIndex + 1;
                        // StartValidation hides the window as its first step.
                        StartCoroutine(StartValidation());
                    }
                }
                GUILayout.FlexibleSpace();
                GUILayout.EndHorizontal();
            }
        }
    }

    public void Main()
    {

    }
}
