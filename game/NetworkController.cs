/*
 * Keeps one persistent component in charge of a single-player or multiplayer session across scene
 * loads, using Unity's legacy networking and master server. The static
 * StartServer(string,int,string) and StartClientConnection store session settings in static fields
 * and load the main game level; OnLevelWasLoaded then reads them to host, join as a client or
 * spawn an offline wolf, and on level 0 unregisters and disconnects. The static main holds the
 * surviving instance, and later copies destroy themselves. Network callbacks and RPCs spawn the
 * local wolf, trade wolf and user names for chat and the Lexicon, and schedule ManageEntities,
 * which hides far entities. Connection failures raise QuestAlert dialogs, and AlertDone returns to
 * level 0 when they close unless runServerOffline is set.
 */
using UnityEngine;
using System.Collections;
using System;

[System.Serializable]
public class NetworkController : MonoBehaviour
{
    // Specified in Unity
    public GameObject wolfGhost;    // prefab we will instantiate for ourselves and others
    /// <summary>
    /// Prefab cloned by CreateWolfMate, over the network when doNetworking is set and locally
    /// otherwise.
    /// </summary>
    public GameObject wolfMate;

    /// <summary>
    /// Set on the hosting path; used as the master-server game name, a Lexicon entry and the chat
    /// window's game name on the host.
    /// </summary>
    public static string gameName;
    /// <summary>
    /// Must hold the player's wolf name before hosting or joining, since it is sent to peers by RPC
    /// and appended to the hosting parameters.
    /// </summary>
    public static string localWolfName;

    /// <summary>
    /// Cached local wolf; cleared on each level load and refilled by GetLocalPlayer,
    /// DistanceFromLocalPlayer or CreateNetworkWolf.
    /// </summary>
    private Transform localPlayer;
    private GameObject oldClientWolf;
    /// <summary>
    /// Seconds ReRegister waits between master-server registrations.
    /// </summary>
    public int registerMSFrequencyInSecs = 120;
    public static string gameType = "WolfQuest_1.6";
    /// <summary>
    /// Scene index loaded by both start paths and tested in OnLevelWasLoaded to choose the host,
    /// client or single-player setup.
    /// </summary>
    public static int mainGameLevel = 1;
    /// <summary>
    /// True while the ReRegister loop should keep going; StartRegister sets it and StopRegister
    /// clears it.
    /// </summary>
    private bool doRegistration = false;
    private Coroutine registerLoop;
    /// <summary>
    /// When true, the forum user name is withheld from outgoing RPCs and join messages leave it
    /// out.
    /// </summary>
    public static bool privateFlag = false;

    /// <summary>
    /// Player limit passed to InitializeServer; PostStats reports it plus one for the host.
    /// </summary>
    public int maxPlayers = 0;
    public static string password = String.Empty;

    /// <summary>
    /// Master-server entry chosen on the menu; OnLevelWasLoaded connects to its address with its
    /// NAT setting.
    /// </summary>
    public static HostData hostData;

    /// <summary>
    /// Seconds between ManageEntities runs, also used as the delay before the first run.
    /// </summary>
    private float entityManagementInterval = 0.5f;
    /// <summary>
    /// Distance from the local wolf beyond which ManageEntities hides an entity's mesh and
    /// animation.
    /// </summary>
    private float inactiveThreshold = 100;
    /// <summary>
    /// When set, AlertDone stays in the current level instead of returning to the menu.
    /// </summary>
    public bool runServerOffline = false;
    /// <summary>
    /// Delay in seconds before TimeoutCheck runs after a client starts connecting.
    /// </summary>
    public float clientFailTimeout = 20; // seconds
    /// <summary>
    /// Carries across the scene change whether this peer hosts (true) or joins (false).
    /// </summary>
    public static bool startServer = false;
    /// <summary>
    /// Shows the address field in OnGUI; set by the F11 editor key and cleared by its Connect
    /// button.
    /// </summary>
    private bool getServerIP = false;
    private string serverIP = "192.168.15.10";

    private ChatWindow chat;
    /// <summary>
    /// Maps a player's IP address to the wolf name from OnRegisterClientData, looked up when that
    /// player disconnects.
    /// </summary>
    private Hashtable playerNames = new Hashtable();
    public bool doNetworking = false; // is this a multiplayer game?

    /// <summary>
    /// The one surviving instance; the static methods act through it.
    /// </summary>
    public static NetworkController main;
    private MissionFSM mission;
    private string statsURL = "http://stats.example/getstats.php";
    /// <summary>
    /// Only used to number connection log lines.
    /// </summary>
    private int playerCount = 0;
    /// <summary>
    /// Last error seen by OnFailedToConnect, so a ban is not followed by a second failed-to-connect
    /// dialog; OnConnectedToServer resets it.
    /// </summary>
    private NetworkConnectionError lastError;


    /// <summary>
    /// True only for objects tagged Player that are either in single-player mode or owned by this
    /// peer's network view; any other tag is never local.
    /// </summary>
    public static bool IsLocalPlayer(Transform t)
    {
        if (t.tag == "Player")
        {
            if (!main.doNetworking)
            {    // single player
                return true;
            }
            if (t.networkView.isMine)
            {   // the local (controlled) player
                return true;
            }
        }
        return false;
    }


    // Retrieve the player's wolf object
    public static Transform GetLocalPlayer()
    {
        // Only searches while the cache is empty; if several players qualify the last one found
        // wins, and if none does the result stays null.
        if (!main.localPlayer)
        {
            var players = GameObject.FindGameObjectsWithTag("Player");
            for (int i = 0; i < players.Length; i++)
            {
                if (IsLocalPlayer(players[i].transform))
                {
                    main.localPlayer = players[i].transform;
                }
            }
        }
        return main.localPlayer;
    }


    // Distance from local player's wolf
    public float DistanceFromLocalPlayer(Vector3 pos)
    {
        if (localPlayer)
        {
            return (pos - localPlayer.position).magnitude;
        }
        else
        {
            // Without a cached wolf it tries to fill the cache and returns 0, so on that call
            // every position counts as near and ManageEntities shows the entity.
            var players = GameObject.FindGameObjectsWithTag("Player");
            for (int i = 0; i < players.Length; i++)
            {
                if (IsLocalPlayer(players[i].transform))
                    main.localPlayer = players[i].transform;
            }
            return 0;
        }

    }



    // Called when user clicks the Connect button
    // Connects to server.
    public void ClientConnect()
    {
        // Direct connection used by the editor's OnGUI field; on success OnConnectedToServer names
        // the game after serverIP when hostData is null.
        Network.Connect(this.serverIP, 38038, "testing");
    }


    /// <summary>
    /// Editor shortcut host (F10): removes the WolfWalker object, hosts up to three connections on
    /// the same port as every other call here, and registers once under a test game type without
    /// the re-register loop.
    /// </summary>
    public void StartServer()
    {
        Destroy(WolfWalker.singleton.gameObject);

        // NAT punch-through is enabled only when this machine lacks a public address.
        Network.useNat = !Network.HavePublicAddress();

        Network.InitializeServer(3, 38038);

        MasterServer.RegisterHost("WolfQuest_test", "Test game", EncodeGameParams());
    }


    /// <summary>
    /// Each pass registers once and then waits, so with the default 120 the host registers at 0,
    /// 120, 240 seconds and on until doRegistration goes false.
    /// </summary>
    public IEnumerator ReRegister(string gameType, string gameName, string parameters)
    {
        // StopRegister ends the loop at once; the flag is also checked after each wait.
        while (main.doRegistration)
        {
            MasterServer.RegisterHost(gameType, gameName, parameters);
            print("Re-registering host at " + Time.time);

            yield return new WaitForSeconds(registerMSFrequencyInSecs);
        }
    }


    public void StartRegister(string gameType, string gameName, string parameters)
    {
        print("Starting MS re-register at " + Time.time);
        // Stopping any running loop first keeps two coroutines from registering in parallel.
        if (doRegistration) StopRegister();
        doRegistration = true;
        // The handle lets StopRegister end the coroutine in the middle of its wait.
        registerLoop = StartCoroutine(ReRegister(gameType, gameName, parameters));
    }


    public void StopRegister()
    {
        if (doRegistration)
        {
            print("Stopping MS re-registration at " + Time.time);
            doRegistration = false;
        }

        if (registerLoop != null) StopCoroutine(registerLoop);
    }


    // Called by ChatWindow.cs when player chooses "Start Game" button (server only)
    public static void StartServer(string gameName, int maxPlayers, string passwd)
    {
        main.doNetworking = true;
        NetworkController.gameName = gameName; // keep for reference
        main.maxPlayers = maxPlayers;
        password = passwd;
        Network.useNat = !Network.HavePublicAddress();
        print("Server NAT: " + Network.useNat);
        Network.InitializeServer(maxPlayers, 38038);
        // Clients must pass this password to Network.Connect; the same value is kept in the static
        // password field.
        Network.incomingPassword = passwd;
        // The host branch of OnLevelWasLoaded leaves this loop running so the game stays listed;
        // loading level 0 stops it.
        main.StartRegister(gameType, gameName, EncodeGameParams());

        ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).ShowAlert(4);

        GameObject.Find("Theme-Music").transform.parent = null; // release theme music before level load
        // Read after the load by OnLevelWasLoaded to choose the host branch.
        startServer = true;
        Application.LoadLevel(mainGameLevel);
    }


    // Called from Main Menu when locating game and it is chosen from selector
    public static void StartClientConnection(HostData data, string passwd)
    {
        // Only stores the choice; the Connect call happens in OnLevelWasLoaded once the game level
        // exists, so data must not be null.
        password = passwd;
        main.doNetworking = true;
        hostData = data;

        ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).ShowAlert(4);

        GameObject.Find("Theme-Music").transform.parent = null; // release theme music before level load
        startServer = false;
        Application.LoadLevel(mainGameLevel);
    }


    public void AddStrangerWolvesToLexicon()
    {
        // Adds each NPC pack's object name to the Lexicon; called after the game level loads so
        // the packs exist.
        NPCPackDefinition[] packDefs = (NPCPackDefinition[])FindObjectsOfType(typeof(NPCPackDefinition));

        foreach (NPCPackDefinition packDef in packDefs)
        {
            Lexicon.AddEntry(packDef.name);
        }
    }


    public void SetEntityStatus(DeadState entity, bool visible)
    {
        // Toggles only the first skinned mesh renderer and first animation under the entity; the
        // object stays active, so its scripts keep running.
        if (entity.transform)
        {
            SkinnedMeshRenderer meshRen = (SkinnedMeshRenderer)entity.GetComponentInChildren(typeof(SkinnedMeshRenderer));
            if (meshRen) meshRen.enabled = visible;
            Animation anim = (Animation)entity.GetComponentInChildren(typeof(Animation));
            if (anim) anim.enabled = visible;
        }
    }


    public void ManageEntities()
    {

        // Runs on a repeating invoke. Entities on inactive objects are skipped. With threshold
        // 100, an entity 150 units away is hidden, one 80 away is shown again, and one exactly 100
        // away counts as near.
        Component[] deadStates = (Component[])FindObjectsOfType(typeof(DeadState));

        foreach (Component entity in deadStates)
        {
            // skip local player and dying animals
            if (entity.transform != main.localPlayer && !((DeadState)entity).IsDying())
            {
                if (DistanceFromLocalPlayer(entity.transform.position) > inactiveThreshold
                && entity.gameObject.active)
                {
                    SetEntityStatus((DeadState)entity, false);
                }
                else if (!(DistanceFromLocalPlayer(entity.transform.position) > inactiveThreshold)
                && entity.gameObject.active)
                {
                    SetEntityStatus((DeadState)entity, true);
                }
            }
        }
    }


    // Called by QuestAlert when popup alert closes
    public void AlertDone(int index)
    {
        if (index != 5 && index != 10 && index != 11) return; // not a disconnect alert -- ignore
        if (runServerOffline) return;

        // The invoke lives on this persistent object, so it is cancelled before leaving or it
        // would keep running on the menu.
        CancelInvoke("ManageEntities");

        Destroy(GameObject.Find("Theme-Music"));
        Screen.lockCursor = false;
        Application.LoadLevel(0);
    }


    // Check for a stalled connection -- couldn't find objects we need to initialize
    public void TimeoutCheck()
    {
        // Invoked once after clientFailTimeout; does nothing if the player has already gone back
        // to the menu.
        if (Application.loadedLevel == 0) return;

        Transform localPlayer = GetLocalPlayer();
        if (!localPlayer)
        {
            print("Connection stalled -- Local player not instantiated");
            ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).ShowDialog(5);
        }
        else if (((WolfCamera)localPlayer.GetComponent(typeof(WolfCamera))).CameraAtStart())
        {
            // Reached when the wolf exists but its WolfCamera still reports its start state.
            print("Connection stalled -- Couldn't finish initialization");
            ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).ShowDialog(5);
        }
    }


    // The "scene" (level) has been successfully loaded (all "Awake" and "Start" functions executed)
    public IEnumerator OnLevelWasLoaded(int lvl)
    {
        // Management from the previous level is cancelled; the host branch and OnConnectedToServer
        // start it again.
        CancelInvoke("ManageEntities"); // turn off entity management
        // The cached wolf belonged to the old scene.
        localPlayer = null;

        // A duplicate brought in by the new scene destroys itself and stops here, leaving the
        // persistent main instance to handle the load.
        if (main == null) main = this; // first instantiation: make this the main object
        else if (main != this) { Destroy(gameObject); yield break; }    // remove freshest object

        ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).RegisterListener(gameObject);

        // Chat and mission references are refreshed because each level brings its own objects.
        if (GameObject.Find("Chat Window")) chat = (ChatWindow)GameObject.Find("Chat Window").GetComponent(typeof(ChatWindow));

        if (!mission) mission = (MissionFSM)FindObjectOfType(typeof(MissionFSM));

        if (lvl == mainGameLevel && !startServer && doNetworking)    // primary game level, and we're client
        {
            main.StopRegister();    // tell meta-server we've started
            ChatWindow.chatActive = false; // hide until everything loaded
            MasterServer.UnregisterHost();
            mission.SetMultiPlayer();       // name tags, wolf axes, etc.
            ((TogglePlayerName)GameObject.FindObjectOfType(typeof(TogglePlayerName))).SetNametagStatus(true);
            AddStrangerWolvesToLexicon();
            // hostData here comes from StartClientConnection.
            Lexicon.AddEntry(hostData.gameName);

            Application.runInBackground = true;

            Network.useNat = hostData.useNat;
            print("Client NAT: " + Network.useNat);
            // Success leads to OnConnectedToServer and failure to OnFailedToConnect; the
            // TimeoutCheck scheduled next catches a connection that does neither.
            Network.Connect(hostData.ip, 38038, password);
            Invoke("TimeoutCheck", clientFailTimeout);
        }
        else if (lvl == mainGameLevel && startServer && doNetworking) // We're starting a server on a level
        {
            mission.SetMultiPlayer();       // name tags, wolf axes, etc.
            ((TogglePlayerName)GameObject.FindObjectOfType(typeof(TogglePlayerName))).SetNametagStatus(true);
            Application.runInBackground = true;
            ChatWindow.chatActive = false;
            if (chat)
            {
                chat.println("Main game level loaded");
                chat.println("Initializing server...");
            }
            // Waits one frame before spawning the host's wolf.
            yield return null;
            GameObject wolf = CreateNetworkWolf();
            wolf.name = "WolfPlayer (Server)";
            AddStrangerWolvesToLexicon();
            Lexicon.AddEntry(gameName);
            ChatWindow.main.SetGameName(gameName);
            // The host starts entity management here; clients start it in OnConnectedToServer.
            InvokeRepeating("ManageEntities", entityManagementInterval, entityManagementInterval);
        }
        else if (lvl == mainGameLevel && !doNetworking)   // primary game level, single player
        {
            main.StopRegister();    // tell meta-server we've started
            MasterServer.UnregisterHost();
            mission.SetSinglePlayer();
            Application.runInBackground = false;
            yield return null;
            CreateOfflineWolf();
        }
        else if (lvl == 0)  // Start game menu was loaded
        {
            MasterServer.UnregisterHost();
            main.StopRegister();
            doNetworking = false;
            // Only disconnects when a connection from the previous session remains.
            if (Network.connections.Length > 0)
                Network.Disconnect(5); // 5ms delay before disconnect, enough for server to ack disconnect and remove RPCs
        }
    }


    // Based on Network.Instantiate, but has a boolean for whether to network
    public static GameObject CreateWolfMate(Vector3 pos, Quaternion rot)
    {
        GameObject obj = null;
        // Only the local copy is registered with the compass here; the networked copy is
        // instantiated in group 0.
        if (main.doNetworking)
        {
            obj = (GameObject)Network.Instantiate(main.wolfMate, pos, rot, 0);
        }
        else
        {
            obj = (GameObject)Instantiate(main.wolfMate, pos, rot);
            ((CompassController)GameObject.FindObjectOfType(typeof(CompassController))).RegisterMate(obj.transform);
        }
        return obj;
    }


    // Create player's wolf for single player mode
    public GameObject CreateOfflineWolf()
    {
        // Requires a WolfPlayerSpawn object in the level.
        var spawnPoint = GameObject.Find("WolfPlayerSpawn").transform;
        var wolfObj = (GameObject)Instantiate(wolfGhost, spawnPoint.position, spawnPoint.rotation);

        // update compass manager so it tracks player
        CompassController.main.SetTrackByObject(wolfObj);
        CompassRotate.main.SetTrackByObject(wolfObj.transform.Find("CompassDirection"));


        ((WolfMeters)GameObject.FindObjectOfType(typeof(WolfMeters))).SetPlayerWolf(wolfObj);
        return wolfObj;
    }


    // Create local player's wolf; return a ref to it
    public GameObject CreateNetworkWolf()
    {
        var spawnPoint = GameObject.Find("WolfPlayerSpawn").transform;
        // Group 0 network instantiation makes the wolf appear on every peer, owned by this one.
        var wolfObj = (GameObject)Network.Instantiate(wolfGhost, spawnPoint.position, spawnPoint.rotation, 0);

        // update compass manager so it tracks player
        CompassController.main.SetTrackByObject(wolfObj);
        CompassRotate.main.SetTrackByObject(wolfObj.transform.Find("CompassDirection"));

        ((WolfMeters)GameObject.FindObjectOfType(typeof(WolfMeters))).SetPlayerWolf(wolfObj);
        ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).ShowDialog(3);

        // Cached so GetLocalPlayer and ManageEntities skip the tag search.
        main.localPlayer = wolfObj.transform;
        return wolfObj; // return local player's wolf
    }


    // Encode game parameters, and turn into string for hosting
    // ML/FL: Male lead / Female lead, 
    public static string EncodeGameParams()
    {
        // Example: a Wolf Sex pref of 1 and wolf name Grey give "FL;Grey"; a missing pref defaults
        // to 0 and gives "ML;Grey".
        return (PlayerPrefs.GetInt("Wolf Sex", 0) != 0 ? "FL" : "ML") + ";" + localWolfName;
    }


    public void OnApplicationQuit()
    {
        // Only a host registers with the master server, so only a host unregisters on quit.
        if (doNetworking && Network.isServer)
            MasterServer.UnregisterHost();
    }


    public void OnGUI()
    {

        // Drawn only after F11 in the editor; pressing Connect hides the field and calls
        // ClientConnect.
        if (getServerIP)
        {
            GUILayout.BeginHorizontal();
            serverIP = GUILayout.TextField(serverIP);
            if (GUILayout.Button("Connect"))
            {
                getServerIP = false;
                ClientConnect();
            }
            GUILayout.EndHorizontal();
        }
    }


    #region Event Handlers
    public void Start()
    {
        // Keeps this object across scene loads, which OnLevelWasLoaded relies on.
        DontDestroyOnLoad(gameObject);

        if (GameObject.Find("Chat Window"))
        {
            chat = (ChatWindow)GameObject.Find("Chat Window").GetComponent(typeof(ChatWindow));
        }

        doNetworking = false;
        // The first instance becomes main and later ones destroy themselves, so the static fields
        // belong to one object.
        if (main == null) main = this;
        else Destroy(gameObject);

        mission = (MissionFSM)FindObjectOfType(typeof(MissionFSM));    // reference to level mission
    }


    public void Update()
    {
        // The test keys work only in the editor.
        if (Application.isEditor)
        {
            // jump ahead to starting the server
            if (Input.GetKeyDown("f10"))
            {
                print("Start network server");
                StartServer();
            }

            // log into network server
            if (Input.GetKeyDown("f11"))
            {
                print("Connect to server");
                getServerIP = true;
            }

            // create a new test wolf mate
            if (Input.GetKeyDown("f12"))
            {
                print("Creating mate");

                // Spawns the mate five units ahead of the WolfWalker, facing the same way.
                WolfWalker.singleton.mate = CreateWolfMate(WolfWalker.singleton.transform.position
                    + WolfWalker.singleton.transform.TransformDirection(Vector3.forward) * 5, WolfWalker.singleton.transform.rotation);

                var matePhysiology = (Physiology)WolfWalker.singleton.mate.GetComponent(typeof(Physiology));
                var playerPhysiology = (Physiology)WolfWalker.singleton.GetComponent(typeof(Physiology));

                matePhysiology.sex = (playerPhysiology.sex == Sex.Male) ? Sex.Female : Sex.Male;    // opposite of player sex
                matePhysiology.creatureName = "Test mate";

                WolfPelts matePelts = (WolfPelts)matePhysiology.GetComponentInChildren(typeof(WolfPelts));
                matePelts.SetPeltColor(Color.black, matePhysiology.transform);
                matePelts.SetPeltTexture(2, matePhysiology.transform);
            }
        }
    }


    public IEnumerator PostStats(bool isServer)
    {
        // Sends device name and version, host flag, private flag and player count as query
        // parameters, escaping the two device strings; the response is awaited but not read.
        // Example: maxPlayers 3 reports n=4.
        var stats = new WWW(statsURL + "?gdev=" + WWW.EscapeURL(SystemInfo.graphicsDeviceName) + "&gver=" + WWW.EscapeURL(SystemInfo.graphicsDeviceVersion)
                        + "&s=" + isServer + "&p=" + privateFlag + "&n=" + (main.maxPlayers + 1));
        yield return stats;
    }


    public void OnPlayerConnected(NetworkPlayer player)
    {
        chat.println("Remote player connected from: " + player.ipAddress);
        // playerCount increments after it is printed, so the first player logs as 0.
        Debug.Log("Player " + playerCount++ + " connected from " + player.ipAddress + ": " + player.port);
    }


    // RPC called when following Network.InitializeServer()
    public void OnServerInitialized()
    {

        Debug.Log("Initializing server...");

        Lexicon.AddEntry(localWolfName);

        if (chat) chat.println("Server initialized and ready");

        // Buffered so clients that connect later also receive the host's names.
        if (!privateFlag)
            networkView.RPC("OnServerInfo", RPCMode.OthersBuffered, localWolfName, NetworkValidation.GetForumName());
        else    // username not sent
            networkView.RPC("OnServerInfo", RPCMode.OthersBuffered, localWolfName, String.Empty);

        StartCoroutine(PostStats(true));
    }


    // Called on server when remote player has disconnected
    public IEnumerator OnPlayerDisconnected(NetworkPlayer player)
    {
        // Players that never sent OnRegisterClientData show as "No name".
        string playerName = (string)playerNames[player.ipAddress];
        if (playerName == null) playerName = "No name";
        chat.println("Remote player " + playerName + " disconnected");

        Debug.Log("Clean up after player " + player);
        // Removes the player's networked objects and buffered RPCs so later joiners do not receive
        // them.
        Network.DestroyPlayerObjects(player);
        Network.RemoveRPCs(player);
        // Waits a frame before telling the other peers.
        yield return 0;
        networkView.RPC("PlayerDisconnectMessage", RPCMode.Others, playerName);
    }


    // Called when remote player connects and sends over their wolf's name
    [RPC]
    public void OnServerInfo(string serverWolf, string serverUser)
    {
        // An empty or null user name means the host is private.
        if (serverUser != String.Empty && serverUser != null)
        {
            chat.println("Server hosted by player with wolf name " + serverWolf + " and forum user name " + serverUser);
            Lexicon.AddEntry(serverUser);
        }
        else
            chat.println("Server hosted by wolf: " + serverWolf);

        Lexicon.AddEntry(serverWolf);
    }


    // Called from Network.Connect with server IP
    public void OnConnectedToServer()
    {
        lastError = NetworkConnectionError.NoError;
        Debug.Log("Connected to server, loaded level: " + Application.loadedLevel);

        // The editor's typed address stands for the game's name when no listed game was chosen.
        string joined = hostData != null ? hostData.gameName : serverIP;
        ChatWindow.main.SetGameName(joined);
        chat.println("Connected to server: " + joined);

        // Each client spawns its own wolf once connected; the host spawned its own in
        // OnLevelWasLoaded.
        GameObject wolf = CreateNetworkWolf();
        wolf.name = "WolfPlayer (Client)";
        Lexicon.AddEntry(localWolfName);

        // AllBuffered also runs the call locally and replays it to later joiners, so every peer
        // learns every name.
        if (!privateFlag)
            networkView.RPC("OnRegisterClientData", RPCMode.AllBuffered, Network.player, localWolfName, NetworkValidation.GetForumName());
        else    // username not sent to game server
            networkView.RPC("OnRegisterClientData", RPCMode.AllBuffered, Network.player, localWolfName, String.Empty);

        InvokeRepeating("ManageEntities", entityManagementInterval, entityManagementInterval);
        StartCoroutine(PostStats(false));
    }



    // On disconnecting the game serer gracefully
    public void OnDisconnectedFromServer(NetworkDisconnection info)
    {
        Debug.Log("Disconnected from server: " + info);

        // Dialog 11 needs both chat and hostData, so a connection made from the editor field
        // without hostData shows no dialog.
        if (chat && hostData != null)
        {
            chat.println("Disconnected from game host server: " + hostData.gameName);
            ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).ShowDialog(11);    // server closed
        }
    }


    public void OnFailedToConnect(NetworkConnectionError error)
    {
        Debug.Log("Could not connect to server: " + error);
        if (chat)
            chat.println("Could not connect to server: " + error);

        // Example: a ban shows dialog 10 and is kept in lastError, so a later failure shows
        // nothing; any other failure in a game level shows dialog 5.
        if (error == NetworkConnectionError.ConnectionBanned)
            ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).ShowDialog(10);
        else if (lastError != NetworkConnectionError.ConnectionBanned && Application.loadedLevel != 0)
            ((QuestAlert)GameObject.FindObjectOfType(typeof(QuestAlert))).ShowDialog(5);    // failed to connect

        lastError = error;
    }

    // Called when server tells this client that a remote player has disconnected
    [RPC]
    public void PlayerDisconnectMessage(string wolfName)
    {
        chat.println("Player " + wolfName + " disconnected");
    }


    // Called from client to server when opening a connection to server
    [RPC]
    public void OnRegisterClientData(NetworkPlayer player, string wolfName, string username)
    {
        // The receiver's own privateFlag decides the message, not the sender's.
        if (privateFlag)
        {   // no username
            chat.println("Player " + wolfName + " joined");
        }
        else
        {
            chat.println("Player with wolf name " + wolfName + " and community username " + username + " joined");
            Lexicon.AddEntry(username);
        }
        // Recorded so OnPlayerDisconnected can name the player.
        playerNames[player.ipAddress] = wolfName;
        Lexicon.AddEntry(wolfName);
    }
    #endregion
}
