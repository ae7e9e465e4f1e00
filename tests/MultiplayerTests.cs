/*
 * Drives the multiplayer menus, hosting, joining, chat and the host list end to end, mostly
 * through Host.Run command strings and the lines the engine leaves in Engine.screen. Cross-run
 * cases start extra copies of the program as AnotherRun processes that share this run's data
 * folder, so they see the same hostlist.txt that List writes and that the hosting runs update.
 * Menu and Hosting first reach a known screen; the tests then click, type into numbered fields and
 * step frames, and assert on screen text and network state. Tests that set shared statics put them
 * back in finally blocks, so later tests start from the same values.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class MultiplayerTests
{
	/// <summary>
	/// Ends on the multiplayer games screen with the wolf named Beta, the screen whose New and Join
	/// buttons the first test checks.
	/// </summary>
	static Host Menu()
	{
		var host = World.Start(out _);
		host.Run("click MULTIPLAYER", "set 1 Beta", "click Save Wolf & Join Game");
		return host;
	}

	/// <summary>
	/// Prefix of every host list line this build shows: the game type and a tab separator.
	/// </summary>
	static readonly string Listing = NetworkController.gameType + "\t";
	/// <summary>
	/// The same prefix with everything after the first underscore replaced by _test; the join list
	/// leaves such lines out, and the editor test server writes one.
	/// </summary>
	static readonly string TestListing = NetworkController.gameType.Split('_')[0] + "_test\t";

	/// <summary>A process that stays alive while the tests run, standing for another run that hosts games.</summary>
	static readonly Lazy<Process> OtherRun = new Lazy<Process>(() =>
	{
		// Only the process id is used, as the last field of each listed host line; sleep keeps the
		// process alive while the tests run.
		var p = Process.Start("sleep", "600");
		// The sleeping process is killed when the test process exits, so it does not outlive the
		// run.
		AppDomain.CurrentDomain.ProcessExit += (s, e) => p.Kill();
		return p;
	});

	static void List(params string[] hosts)
	{
		// Overwrites hostlist.txt in the shared data folder, adding a tab and OtherRun's id to
		// each given line; the first call starts OtherRun.
		File.WriteAllLines(Path.Combine(Engine.DataFolder, "hostlist.txt"), hosts.Select(h => h + "\t" + OtherRun.Value.Id));
	}

	[Fact]
	public void MultiplayerMenuLoadsTheBuiltInWordsAndGoesBack()
	{
		// World.Start hands back the startup text, which shows that the built-in word list was
		// loaded into Lexicon.
		var host = World.Start(out string title);
		Assert.Contains("log: Using built-in words", title);
		Assert.Contains("wolf", Lexicon.lexicon.Keys.Cast<string>());
		// Splitting on newlines lets Contains match the whole indented button line rather than a
		// substring.
		Assert.Contains("  <Save Wolf & Join Game>", host.Run("click MULTIPLAYER", "set 1 Beta").Split('\n'));
		host.Run("click Save Wolf & Join Game");
		foreach (string game in new[] { "  <New Open Game>", "  <New Private Game>", "  <Join Open Game>", "  <Join Private Game>" })
			Assert.Contains(game, Engine.screen);
		Assert.Contains("<MULTIPLAYER>", host.Run("click Back to Start Menu"));
		// The second entry skips setting the name, and the same save button still leads to the
		// games screen, from which Escape goes back.
		host.Run("click MULTIPLAYER", "click Save Wolf & Join Game");
		Assert.Contains("<MULTIPLAYER>", host.Run("key Escape up"));
	}

	/// <summary>Another run of the start in this data folder, fed commands as a user types them.</summary>
	sealed class AnotherRun : IDisposable
	{
		/// <summary>
		/// The child runs Example.dll from the test output folder with piped input and output, so
		/// commands go in as lines and everything it prints is read back.
		/// </summary>
		readonly Process process = new Process { StartInfo = new ProcessStartInfo("dotnet", "Example.dll") { RedirectStandardInput = true, RedirectStandardOutput = true, WorkingDirectory = AppContext.BaseDirectory } };
		public int Id { get { return process.Id; } }

		public AnotherRun(bool editor = false)
		{
			// Pointing both the data variable and HOME at this run's data folder makes the child
			// share hostlist.txt and saved prefs with the test run.
			process.StartInfo.Environment["STANDIN_DATA"] = process.StartInfo.Environment["HOME"] = Engine.DataFolder;
			process.StartInfo.Environment["STANDIN_EDITOR"] = editor ? "1" : "0";
			process.Start();
		}

		/// <summary>What the run printed for the commands; the host's answer to an unknown command marks the end.</summary>
		public string Run(params string[] commands)
		{
			// A trailing sync command is appended. The child answers it with unknown command:
			// sync, and that line ends the read loop below, so everything printed before it
			// belongs to these commands.
			foreach (string c in commands.Append("sync")) process.StandardInput.WriteLine(c);
			process.StandardInput.Flush();
			string output = string.Empty, line;
			while ((line = process.StandardOutput.ReadLine()) != null && line != "unknown command: sync") output += line + "\n";
			return output;
		}

		public void Dispose()
		{
			// After an earlier quit the input pipe may already be closed, so writing throws
			// IOException, which is ignored; WaitForExit then gives the child up to 20 seconds.
			try { Run("quit"); }
			catch (IOException) { }
			process.WaitForExit(20000);
		}
	}

	/// <summary>Another run, hosting the private game Howlers (2 players, password moon) as the wolf Alpha.</summary>
	static AnotherRun Hosting()
	{
		var alpha = new AnotherRun();
		// frames 3 lets the server come up before the OK and Close clicks.
		alpha.Run("click MULTIPLAYER", "set 1 Alpha", "click Save Wolf & Join Game", "click New Private Game", "set 1 Howlers", "set 3 moon", "click Start Game", "frames 3", "click OK", "click Close");
		return alpha;
	}

	[Fact]
	public void JoinedRunsSeeEachOtherChatAndMoveAndAFullGameRefusesAThird()
	{
		var host = World.Start(out _);
		using (var alpha = Hosting())
		{
			host.Run("click MULTIPLAYER", "set 1 Beta", "click Save Wolf & Join Game", "click Join Private Game");
			// Before joining, the private list shows Alpha's game at 1 of 2 players, with its
			// leader.
			Assert.Contains("  1/2", Engine.screen);
			Assert.Contains("  Male Leader: Alpha", Engine.screen);
			host.Run("click Howlers", "set 1 moon", "click Join Selected Game", "frames 2");
			Assert.True(Network.isClient);
			Assert.Contains("  Connected to server: Howlers", Engine.screen);
			Assert.Contains("  Server hosted by wolf: Alpha", Engine.screen);
			Assert.Contains("Alpha", Engine.screen);
			// Exactly one Player-tagged wolf belongs to the other run; its WolfWalker is off, so
			// local input never drives it.
			var hostWolf = GameObject.FindGameObjectsWithTag("Player").Single(w => !w.networkView.isMine);
			Assert.False(hostWolf.GetComponent<WolfWalker>().enabled);
			// Alpha's run is stepped so it handles the join; a line of just Beta appears in its
			// output.
			string hostSees = alpha.Run("frames 2");
			Assert.Contains("  Remote player connected from: " + Engine.Address, hostSees);
			Assert.Contains("  Player Beta joined", hostSees);
			Assert.Contains("\nBeta\n", hostSees);

			// Typing into the chat field opens the chat; Return sends it, and a Return on a blank
			// line closes it.
			host.Run("click OK", "click Close", "set 1 Follow me zzzq");
			Assert.True(ChatWindow.chatActive);
			host.Run("key Return up", "set 1  ", "key Return up");
			Assert.False(ChatWindow.chatActive);
			// zzzq is not in the lexicon, so it becomes ???; Single shows that the blank second
			// Return posted nothing.
			Assert.Single(Engine.screen, "  Beta: Follow me ??? ");
			// The chat reaches Alpha, and Alpha's reply reaches Beta after one frame.
			Assert.Contains("  Beta: Follow me ??? ", alpha.Run("set 1 run wolf", "key Return up"));
			Assert.Contains("  Alpha: run wolf ", host.Run("frames 1"));

			using (var gamma = new AnotherRun())
			{
				gamma.Run("click MULTIPLAYER", "set 1 Gamma", "click Save Wolf & Join Game", "click Join Private Game");
				// Gamma would be a third player in a two-player game, so its connection is
				// refused.
				string refused = gamma.Run("click Howlers", "set 1 moon", "click Join Selected Game", "frames 2");
				Assert.Contains("Could not connect to server: TooManyConnectedPlayers", refused);
				Assert.Contains("  Connection Failed", refused);
			}

			// Fifty frames of forward input on Alpha's side, about one second at the 50 frames per
			// second the Timer test shows, must carry the synced wolf past z 1005 on Beta's side.
			alpha.Run("axis Vertical 1", "frames 50", "axis Vertical 0");
			host.Run("frames 10");
			Assert.True(hostWolf.transform.position.z > 1005);
			// Beta quitting must reach Alpha as a disconnect.
			host.Run("quit");
			Assert.Contains("  Remote player Beta disconnected", alpha.Run("frames 1"));
		}
	}

	[Fact]
	public void AJoinerWithoutItsWolfOrItsHostGoesBackToTheTitle()
	{
		var host = World.Start(out _);
		using (var alpha = Hosting())
		{
			host.Run("click MULTIPLAYER", "set 1 Beta", "click Save Wolf & Join Game", "click Join Private Game", "click Howlers", "set 1 moon", "click Join Selected Game", "frames 2", "click OK", "click Close");
			// The local wolf is destroyed mid-game; 1000 frames (about 20 seconds) later the
			// session has failed.
			UnityEngine.Object.Destroy(WolfWalker.singleton.gameObject);
			host.Run("frames 1000");
			Assert.Contains("  Connection Failed", Engine.screen);
			host.Run("click OK");
			// OK returns to level 0 and drops the client state.
			Assert.Equal(0, Application.loadedLevel);
			Assert.False(Network.isClient);
			Assert.Contains("  Remote player Beta disconnected", alpha.Run("frames 1"));

			// On the second pass the menu is entered through Join Game, and the same game accepts
			// Beta again.
			host.Run("click MULTIPLAYER", "click Join Game", "click Join Private Game", "click Howlers", "set 1 moon", "click Join Selected Game", "frames 2");
			Assert.True(Network.isClient);
			host.Run("click OK", "click Close");
			// When the hosting run quits, the joiner shows Game Closed and returns to level 0.
			alpha.Run("quit");
			host.Run("frames 1");
			Assert.Contains("  Game Closed", Engine.screen);
			host.Run("click OK");
			Assert.Equal(0, Application.loadedLevel);
		}
		// Once Alpha's run has exited, its line is gone from the shared host list, leaving the
		// file empty.
		Assert.Equal(string.Empty, File.ReadAllText(Path.Combine(Engine.DataFolder, "hostlist.txt")).Trim());
	}

	[Fact]
	public void StartingAGameChecksTheNameAndPasswordAndHostsIt()
	{
		var host = Menu();
		// A game name with a space is shown as FILTERED NAME, and the missing password gets a
		// reminder.
		host.Run("click New Private Game", "set 1 bad name", "click Start Game");
		Assert.Contains("  #1 field: FILTERED NAME", Engine.screen);
		Assert.Contains("  <-- Don't forget to enter your password!", Engine.screen);
		// Symbols and bad words are refused too, even with a password set.
		foreach (string name in new[] { "Pack$", "Pack!", "badword3" })
		{
			host.Run("set 1 " + name, "set 3 moon", "click Start Game");
			Assert.Contains("  #1 field: FILTERED NAME", Engine.screen);
		}
		// Names over 16 characters are cut: Riverpack1234567890 (19 characters) becomes
		// Riverpack1234567.
		host.Run("set 1 Riverpack1234567890");
		Assert.Contains("  #1 field: Riverpack1234567", Engine.screen);
		// A one-second register interval makes the listing appear within the 100 frames (about two
		// seconds) stepped below.
		NetworkController.main.registerMSFrequencyInSecs = 1;
		// Field 2 set to 3 ends up as maxPlayers 4.
		host.Run("set 2 3", "click Start Game", "frames 100");
		Assert.True(Network.isServer);
		Assert.Equal("moon", Network.incomingPassword);
		Assert.Equal(4, NetworkController.main.maxPlayers);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(((TogglePlayerName)UnityEngine.Object.FindObjectOfType(typeof(TogglePlayerName))).GetNametagStatus());
		// Starting adds the game name in lower case, and stranger, to the lexicon.
		Assert.Contains("riverpack1234567", Lexicon.lexicon.Keys.Cast<string>());
		Assert.Contains("stranger", Lexicon.lexicon.Keys.Cast<string>());
		Assert.Contains("  Server initialized and ready", Engine.screen);
		Assert.Equal("Riverpack1234567", PlayerPrefs.GetString("Network Game Name"));
		Assert.Contains("  Multiplayer", Engine.screen);
		((WolfMeters)UnityEngine.Object.FindObjectOfType(typeof(WolfMeters))).SetMateStatus(true);
		host.Run("frames 100");
		Assert.Contains("(hud) wolfMateStatus: [mate_bonus]", Engine.screen);
		// With a mate set, the bonus icon shows without its background entry.
		Assert.DoesNotContain(Engine.screen, l => l.StartsWith("(hud) wolfMateStatusBG"));
		var listed = File.ReadAllLines(Path.Combine(Engine.DataFolder, "hostlist.txt")).Single().Split('\t');
		// The listed line starts with the game type, the game name, and ML; followed by the wolf
		// name.
		Assert.Equal(new[] { NetworkController.gameType, "Riverpack1234567", "ML;Beta" }, listed.Take(3));

		// With a five-second interval, hosting again and stepping 220 frames (about 4.4 seconds)
		// must not re-register.
		NetworkController.main.registerMSFrequencyInSecs = 5;
		host.Run("frames 50", "click OK", "click Close", "button Options", "click New Game", "click MULTIPLAYER", "click Join Game", "click New Private Game", "set 1 Riverpack", "set 3 moon", "click Start Game");
		Assert.DoesNotContain("Re-registering", host.Run("frames 220"));
	}

	[Fact]
	public void AnOpenGameNeedsACommunityLoginThatTheSignInAccepts()
	{
		var host = Menu();
		// Field 2 is the community login and field 3 its password; a wrong password is turned
		// down.
		host.Run("click New Open Game", "set 1 Openpack", "set 2 ranger", "set 3 wrong", "click Start Game", "frames 2");
		Assert.Contains("  Login Not Accepted", Engine.screen);
		host.Run("click OK");
		// The password field shows one asterisk per character.
		Assert.Contains("  #3 field: *****", Engine.screen);
		string address = CommunitySignIn.Address;
		// Pointing sign-in at a host that does not answer gives No Answer; the finally puts the
		// address back for the rest of the run.
		CommunitySignIn.Address = "http://signin.elsewhere.example/";
		try
		{
			host.Run("set 3 howl2009", "click Start Game", "frames 2");
			Assert.Contains("  No Answer", Engine.screen);
			host.Run("click OK");
		}
		finally { CommunitySignIn.Address = address; }
		// The correct password stays in field 3, so Start Game now hosts an open game with no
		// incoming password.
		host.Run("click Start Game", "frames 3");
		Assert.True(Network.isServer);
		Assert.Equal(string.Empty, Network.incomingPassword);
		Assert.Equal("ranger", NetworkValidation.GetForumName());
	}

	[Fact]
	public void TheJoinListSkipsFullGamesSeparatesPrivateOnesAndFiltersNames()
	{
		var host = Menu();
		// Fields after the prefix: name, leader (FL; or ML; then the wolf), address, port,
		// password, two player counts and a flag. Openpack (4, 1) is listed. Secret has a
		// password, so it goes to the private list. Fullpack (2, 2) is full. The fourth line has a
		// bad name and leader, and the last has the test type.
		List(Listing + "Openpack\tFL;Kira\tlocal:a\t38038\t\t4\t1\tFalse",
			Listing + "Secret\tML;Grey\tlocal:b\t38038\tmoon\t3\t2\tFalse",
			Listing + "Fullpack\tML;Grey\tlocal:c\t38038\t\t2\t2\tFalse",
			Listing + "bad name\tML;badword4\tlocal:d\t38038\t\t3\t1\tFalse",
			TestListing + "Other\tML;Grey\tlocal:e\t38038\t\t3\t1\tFalse");
		host.Run("click Join Open Game");
		Assert.Contains("  Female Leader: Kira", Engine.screen);
		Assert.Contains("  <FILTERED>", Engine.screen);
		Assert.Contains("  Male Leader: FILTERED", Engine.screen);
		Assert.DoesNotContain("  <Fullpack>", Engine.screen);
		Assert.DoesNotContain("  <Secret>", Engine.screen);
		Assert.DoesNotContain("  <Other>", Engine.screen);
		Assert.Contains("  <Join Selected Game> (disabled)", Engine.screen);
		// A line written after the list is shown stays hidden until Refresh rereads the file.
		File.AppendAllText(Path.Combine(Engine.DataFolder, "hostlist.txt"), Listing + "Latepack\tML;Grey\tlocal:f\t38038\t\t3\t1\tFalse\t" + OtherRun.Value.Id + "\n");
		Assert.DoesNotContain("  <Latepack>", Engine.screen);
		host.Run("click Refresh");
		Assert.Contains("  <Latepack>", Engine.screen);
		// Refresh drops the selection, so the join button is disabled again.
		host.Run("click Openpack", "click Refresh");
		Assert.Contains("  <Join Selected Game> (disabled)", Engine.screen);
		// Joining an open game stays on the open-join screen.
		host.Run("click Openpack", "click Join Selected Game");
		Assert.Contains("== Join an Open Multiplayer Game ==", Engine.screen);
		host.Run("click Go Back", "click Join Private Game");
		Assert.Contains("  <Secret>", Engine.screen);
		Assert.DoesNotContain("  <Openpack>", Engine.screen);
		host.Run("click Secret", "click Join Selected Game");
		Assert.Contains("  <-- Don't forget to enter your password!", Engine.screen);
		// The password is masked (sun shows as ***). No run serves local:b, so the connection
		// fails, and OK returns to the menu at level 0.
		host.Run("click Secret", "set 1 sun");
		Assert.Contains("  #1 field: ***", Engine.screen);
		host.Run("click Join Selected Game", "frames 3");
		Assert.Contains("  Connection Failed", Engine.screen);
		Assert.Contains("<MULTIPLAYER>", host.Run("click OK"));
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void ConnectionTestsGiveTheirMessageNatAndServerState()
	{
		var host = Menu();
		var tester = (ServerConnectionTester)UnityEngine.Object.FindObjectOfType(typeof(ServerConnectionTester));
		// Each row holds a tester status, the status string expected for it, and the expected
		// Network.useNat and serverOK.
		var expected = new (ConnectionTesterStatus, string, bool, bool)[] {
			(ConnectionTesterStatus.Error, "Problem determining NAT capabilities", true, false),
			(ConnectionTesterStatus.PrivateIPNoNATPunchthrough, "Cannot do NAT punchthrough, impossible to run a server.", false, false),
			(ConnectionTesterStatus.PrivateIPHasNATPunchThrough, "NAT punchthrough capable. Enabling NAT punchthrough functionality.", true, true),
			(ConnectionTesterStatus.PublicIPIsConnectable, "Directly connectable public IP address.", false, true),
			(ConnectionTesterStatus.PublicIPPortBlocked, "Non-connectble public IP address (port 38038 blocked), open the port to run a server.", false, false),
			(ConnectionTesterStatus.PublicIPNoServerStarted, "Public IP address but test server not initialized. Your game may still work.", false, true) };
		try
		{
			foreach (var (status, message, nat, ok) in expected)
			{
				Engine.ConnectionStatus = status;
				// useNat is set true before each test, so rows that expect false show that the
				// tester cleared it.
				Network.useNat = true;
				tester.TestConnectionAndSetNAT(true);
				Assert.Equal((message, nat, ok), (tester.statusString, Network.useNat, tester.serverOK));
			}
			// While the status is undetermined, the new-game screen waits. Once the status is
			// blocked, the blocked message shows two frames later, and a passing retest opens the
			// name form.
			Engine.ConnectionStatus = ConnectionTesterStatus.Undetermined;
			host.Run("click New Private Game");
			Assert.Contains("  Network connection test in progress...", Engine.screen);
			Engine.ConnectionStatus = ConnectionTesterStatus.PublicIPPortBlocked;
			host.Run("frames 2");
			Assert.Contains("  Here's what the problem might be: " + expected[4].Item2, Engine.screen);
			Engine.ConnectionStatus = ConnectionTesterStatus.PublicIPIsConnectable;
			host.Run("click Retest Network");
			Assert.Contains("  Game Name (no spaces):", Engine.screen);
			host.Run("click Go Back");
			Assert.Contains("== Multiplayer Games ==", Engine.screen);

			// Outside the editor the start menu has no Retest connection button; the editor run
			// started below has one, and its startup text reports the NAT result.
			Assert.DoesNotContain("<Retest connection>", host.Run("click Back to Start Menu"));
			Engine.IsEditor = true;
			Engine.ConnectionStatus = ConnectionTesterStatus.PrivateIPHasNATPunchThrough;
			host = World.Start(out string title);
			Assert.Contains("NAT punchthrough capable. Enabling NAT punchthrough functionality.", title);
			Assert.True(Network.useNat);
			Engine.ConnectionStatus = ConnectionTesterStatus.PublicIPPortBlocked;
			host.Run("click Retest connection");
			// The editor's wording for a blocked port differs from the tester's string in the
			// table.
			Assert.Contains("Non-connectble public IP address (port 38038 blocked), running a server is impossible.", Engine.screen);
			Assert.False(Network.useNat);
		}
		finally
		{
			// The statics are put back so later tests see a connectable, non-editor engine.
			Engine.ConnectionStatus = ConnectionTesterStatus.PublicIPIsConnectable;
			Engine.IsEditor = false;
		}
	}

	[Fact]
	public void NetworkEventsReachTheChatAndLexiconAndEndTheSessionOnFailure()
	{
		var host = Menu();
		host.Run("click New Private Game", "set 1 Denpack", "set 3 moon", "click Start Game", "frames 3", "click OK", "click Close");
		var net = NetworkController.main;
		// The handlers are called directly instead of through a real peer.
		net.OnServerInfo("Grey", "tracker");
		object remote = new NetworkPlayer();
		// The private index field is set to 7 by reflection, so this player differs from a default
		// one.
		typeof(NetworkPlayer).GetField("index", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(remote, 7);
		net.OnRegisterClientData((NetworkPlayer)remote, "Kira", string.Empty);
		host.Run("frames 1");
		Assert.Contains("  Server hosted by player with wolf name Grey and forum user name tracker", Engine.screen);
		Assert.Contains("  Player Kira joined", Engine.screen);
		// Both wolf names and the forum name enter the lexicon in lower case.
		Assert.True(new[] { "grey", "tracker", "kira" }.All(Lexicon.lexicon.ContainsKey));

		// The elk body renderer is hidden while the wolf is at z 800 and shown again at z 1000,
		// each time after 30 frames.
		var elkBody = GameObject.Find("Elk 0").transform.Find("Body").GetComponent<Renderer>();
		WolfWalker.singleton.transform.position = new Vector3(1000, 0, 800);
		host.Run("frames 30");
		Assert.False(elkBody.enabled);
		WolfWalker.singleton.transform.position = new Vector3(1000, 0, 1000);
		host.Run("frames 30");
		Assert.True(elkBody.enabled);

		// A banned failure shows Not Allowed. OK then ends the session: level 0, no chat window,
		// and Denpack gone from the host list if the file exists.
		net.OnFailedToConnect(NetworkConnectionError.ConnectionBanned);
		host.Run("frames 1");
		Assert.Contains("  Not Allowed", Engine.screen);
		host.Run("click OK", "frames 1");
		Assert.Equal(0, Application.loadedLevel);
		Assert.Null(GameObject.Find("Chat Window"));
		Assert.False(File.Exists(Path.Combine(Engine.DataFolder, "hostlist.txt")) && File.ReadAllText(Path.Combine(Engine.DataFolder, "hostlist.txt")).Contains("Denpack"));
	}

	[Fact]
	public void EditorShortcutsStartATestServerAndConnectToItsTypedAddress()
	{
		// Editor mode is set both in this run and in the child, and put back in finally.
		Engine.IsEditor = true;
		try
		{
			var host = World.InGame();
			using (var server = new AnotherRun(editor: true))
			{
				// In editor mode, F10 during a single-player game starts a server, which lists
				// itself under the test game type.
				Assert.Contains("log: Start network server", server.Run("click NEW SINGLE PLAYER", "set 1 Alpha", "click Save Wolf & Play Game", "frames 3", "click OK", "click Close", "key F10 down"));
				Assert.Contains(TestListing + "Test game", File.ReadAllText(Path.Combine(Engine.DataFolder, "hostlist.txt")));
				host.Run("key F11 down");
				// F11 opens a connect form with an address already in field 1.
				Assert.Contains("#1 field: 192.168.15.10", Engine.screen);
				// An address made of local: plus a process id reaches that run, here the child
				// server.
				string output = host.Run("set 1 local:" + server.Id, "click Connect");
				Assert.Contains("log: Connected to server, loaded level: 1", output);
				Assert.DoesNotContain("ERROR", output);
				// The client spawns its own wolf, owned by this run.
				Assert.True(GameObject.Find("WolfPlayer (Client)").networkView.isMine);
				Assert.Contains("connected from " + Engine.Address, server.Run("frames 1"));
			}
		}
		finally { Engine.IsEditor = false; }
	}

	[Fact]
	public void LexiconFiltersChatAndChecksNames()
	{
		// Words are split on commas and newlines; a bad-word entry with a space stays a whole
		// phrase.
		Lexicon.Populate("run,follow,me\n,the,bite");
		Lexicon.PopulateBadWords("badword,rudeword,big meanie");
		Lexicon.PopulateKillStrings(new[] { "?", "!" });
		Assert.True(Lexicon.badWordPhrases.ContainsKey("big meanie"));
		Assert.False(Lexicon.badWords.ContainsKey("big"));
		// Filter joins words with single spaces and a trailing space, and turns unknown words such
		// as zzzq into ???. It drops kill strings (Run! becomes Run) and strips the given suffixes
		// to find words: running minus ning is run, bited minus ed is bite, while the output keeps
		// the typed form.
		Assert.Equal("Follow me ??? ", Lexicon.Filter("Follow   me zzzq", new[] { "ing", "ed" }));
		Assert.Equal("Run bite ", Lexicon.Filter("Run! bite?", new string[0]));
		Assert.Equal("running bited ", Lexicon.Filter("running bited", new[] { "ning", "ed" }));
		// A bad word with a suffix, and single letters spaced apart, both come out as ???.
		Assert.Equal("??? ", Lexicon.Filter("rudeworded", new[] { "ed" }));
		Assert.Equal("??? ", Lexicon.Filter("a s s", new string[0]));
		// FilteredName keeps 8 characters (Shadowmoon becomes Shadowmo) and turns a name
		// containing a bad word, in any case, into *NONAME*.
		Assert.Equal("Shadowmo", Lexicon.FilteredName("Shadowmoon"));
		Assert.Equal("*NONAME*", Lexicon.FilteredName("xBadWord"));
		// Player names cannot hold spaces; game names refuse dots and symbols.
		Assert.False(Lexicon.ValidPlayerName("two words"));
		Assert.True(Lexicon.ValidPlayerName("Kira"));
		Assert.False(Lexicon.ValidGameName("Pack.One"));
		Assert.False(Lexicon.ValidGameName("Pack$"));
		Assert.True(Lexicon.ValidGameName("Packone"));
		// FilterBadWord returns only the words found in the bad list, with their typed case and
		// punctuation, each followed by a space.
		Assert.Equal("badword RUDEWORD! ", Lexicon.FilterBadWord("a badword and RUDEWORD!"));
	}
}
