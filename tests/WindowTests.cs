/*
 * In-game window scenarios, each started from World.InGame with the wolf already playing. They
 * open windows with buttons, then check the screen lines, whether the HUD shows,
 * WindowManager.isLocked, whether WolfWalker is enabled, and the PlayerPrefs written. Windows
 * share one lock: while a window holds it, Help and other windows do not open, and closing the
 * last window gives back the HUD and movement. Tests that change static engine or chat flags reset
 * them right away so later tests start from the defaults.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class WindowTests
{
	/// <summary>
	/// The HUD counts as shown when any screen line starts with the wolf-name HUD entry.
	/// </summary>
	static bool HudShown() { return Engine.screen.Any(l => l.StartsWith("(hud) Wolf Displays")); }

	[Fact]
	public void OptionsMenuStopsTheWolfHidesTheHudAndResumes()
	{
		var host = World.InGame();
		Assert.True(HudShown());
		Assert.Contains("for control help]", Engine.screen);
		// Options is opened before the forward axis is pressed, so the wolf must not move during
		// those 10 frames.
		host.Run("button Options", "axis Vertical 1", "frames 10", "axis Vertical 0");
		Assert.Contains("== Options ==", Engine.screen);
		Assert.False(HudShown());
		Assert.DoesNotContain("for control help]", Engine.screen);
		World.Near(new Vector3(1000, 0, 1000), WolfWalker.singleton.transform.position);
		Assert.Contains("  <Load Game>", Engine.screen);
		host.Run("click Resume Game");
		Assert.True(HudShown());
		Assert.Contains("for control help]", Engine.screen);
		Assert.True(WolfWalker.singleton.enabled);
		host.Run("button Options", "click Credits");
		Assert.Contains("== Credits ==", Engine.screen);
		host.Run("click Close", "click Quit Game");
		// The confirmation text is looked for in both the frame's returned text and the screen
		// lines.
		Assert.Contains("Do you really want to quit?", host.Run("frames 1") + string.Join("\n", Engine.screen));
		// Pressing Options while the quit confirmation is open keeps it open, and the wolf stays
		// stopped.
		host.Run("button Options");
		Assert.Contains("== Quit Game ==", Engine.screen);
		Assert.False(WolfWalker.singleton.enabled);
		// Go Back returns to the Options window. The next Options press closes that window and
		// lets the wolf move again.
		host.Run("click Go Back");
		Assert.DoesNotContain("== Quit Game ==", Engine.screen);
		host.Run("button Options");
		Assert.True(WolfWalker.singleton.enabled);
		host.Run("button Options");
		host.Run("click New Game");
		Assert.Equal(0, Application.loadedLevel);
		host.Run("click NEW SINGLE PLAYER", "click Play Game", "frames 3", "click OK", "click Close", "button Options", "click Quit Game");
		Assert.Contains("(quit)", host.Run("click Quit"));
	}

	[Fact]
	public void LoadAndSaveAreOfferedOnlyWhenTheMissionAllowsIt()
	{
		var host = World.InGame();
		var mission = MissionFSM.main;
		// While a bear defence is registered for the carcass, both Load and Save are shown
		// disabled.
		mission.RegisterStandaloneCarcass(GameObject.Find("Carcass Trigger").transform, 100, GameObject.Find("Carcass Trigger"), CreatureType.Bear);
		host.Run("button Options");
		Assert.Contains("  <Load Game> (disabled)", Engine.screen);
		Assert.Contains("  <Save Game> (disabled)", Engine.screen);
		mission.CancelDefendCarcass();
		// 500 damage kills the wolf. Save stays disabled while the respawn is pending.
		WolfWalker.singleton.GetComponent<Physiology>().Damage(500);
		host.Run("click Resume Game", "button Options");
		Assert.True(mission.GetRespawnStatus());
		Assert.Contains("  <Save Game> (disabled)", Engine.screen);
		// 260 frames later the wolf has respawned at full health, one death is counted, and Save
		// is enabled again.
		host.Run("click Resume Game", "frames 260", "button Options");
		Assert.Contains("  <Save Game>", Engine.screen);
		Assert.Equal(100, WolfWalker.singleton.GetComponent<Physiology>().health);
		Assert.Equal(1, mission.GetPlayerStats().deaths);
	}

	[Fact]
	public void SavingInGameWritesTheFileAndLoadingRestoresIt()
	{
		var host = World.InGame();
		// The wolf walks forward first, so the saved location differs from the spawn point.
		host.Run("axis Vertical 1", "frames 50", "axis Vertical 0", "button Options", "click Save Game");
		Assert.Contains("== Save Game ==", Engine.screen);
		Assert.DoesNotContain("== Save Game ==", host.Run("key Escape up"));
		((NPCPackDefinition)Object.FindObjectOfType(typeof(NPCPackDefinition))).packMembers[0] = null;
		// The slash in "den/one" becomes an underscore in the file name.
		host.Run("click Save Game", "set 1 den/one", "click Save");
		string file = Path.Combine(LoadSaveGame.savePath, "den_one" + World.SaveExtension);
		Assert.True(File.Exists(file));
		var saved = SaveGameFacade.ReadSave(file);
		Assert.Equal("Luna", saved.pcData.wolf.name);
		Assert.Single(saved.strangerWolves);
		Assert.Single(saved.pcData.npcsMetData);
		// The wolf walks on again after saving, so loading has to move it back to the saved spot.
		host.Run("click Resume Game", "axis Vertical 1", "frames 50", "axis Vertical 0", "button Options", "click Load Game");
		Assert.Contains("  <den_one>", Engine.screen);
		host.Run("click den_one", "click Load", "frames 3");
		World.Near(saved.pcData.wolf.location, WolfWalker.singleton.transform.position);
		// The saved z lies past 1005, which shows the first walk moved the wolf before the save.
		Assert.True(saved.pcData.wolf.location.z > 1005);
	}

	[Fact]
	public void GameSettingsApplyPresetsAndStoreTheChoices()
	{
		var host = World.InGame();
		host.Run("button Options", "click Game Settings");
		Assert.Contains("  #1 toolbar 3: Fastest | Fast | Simple | Good | Beautiful | Fantastic", Engine.screen);
		Assert.Contains("  #4 [ ] Enable Shadows", Engine.screen);
		// Preset 0 (Fastest) sets a 500 far clip, a tree distance of 250 and simple water, and
		// hides the shadow option.
		host.Run("set 1 0");
		var terrain = Terrain.activeTerrain;
		Assert.Equal(500, Camera.main.farClipPlane);
		Assert.Equal(250, terrain.treeDistance);
		Assert.Equal(Water.WaterMode.Simple, GameObject.Find("Lake").GetComponent<Water>().m_WaterMode);
		Assert.DoesNotContain("Enable Shadows", string.Join("\n", Engine.screen));
		// Preset 4 with shadows on gives soft sun shadows and refractive water.
		host.Run("set 1 4", "set 4 true");
		Assert.Equal(LightShadows.Soft, GameObject.Find("Sun single light").GetComponent<Light>().shadows);
		Assert.Equal(Water.WaterMode.Refractive, GameObject.Find("Lake").GetComponent<Water>().m_WaterMode);
		// Tree distance, detail distance and music volume apply as soon as they are set. Steering
		// scale and the flags are written only when the window closes.
		host.Run("set 2 800", "set 3 20", "set 5 0.25", "set 6 2", "set 7 true", "set 8 false", "set 9 true");
		Assert.Equal(800, terrain.treeDistance);
		Assert.Equal(20, terrain.detailObjectDistance);
		Assert.Equal(0.25f, GameObject.Find("Theme-Music").GetComponent<AudioSource>().volume);
		// Return closes the window and stores the flags as "True"/"False" strings and the steering
		// scale as a float.
		host.Run("key Return up");
		Assert.Equal(2, WolfWalker.singleton.GetComponent<PlayerControlState>().rotationScale);
		Assert.Equal("True", PlayerPrefs.GetString("Show FPS"));
		Assert.Equal("False", PlayerPrefs.GetString("Show Tutorials"));
		Assert.Equal(2, PlayerPrefs.GetFloat("Steering Scale"));
		host.Run("click Resume Game");
		Assert.False(HudShown());
		Assert.Contains(Engine.screen, l => l.StartsWith("FPS: "));
		// With a steering scale of 2, 23 frames of full horizontal axis turn the wolf to a heading
		// of about 90°.
		host.Run("axis Horizontal 1", "frames 23", "axis Horizontal 0");
		Assert.Equal(90f, WolfWalker.singleton.transform.eulerAngles.y, 0);

		// After Reset and a new game, steering scale is back to 1, while the FPS counter and the
		// tutorials-off choice remain.
		host.Run("button Options", "click Game Settings", "click Reset", "click Done", "click New Game", "click NEW SINGLE PLAYER", "click Play Game", "frames 3");
		Assert.True(((AveragedFPS)Object.FindObjectOfType(typeof(AveragedFPS))).enabled);
		Assert.False(((QuestAlert)Object.FindObjectOfType(typeof(QuestAlert))).showTutorials);
		Assert.Equal(1, WolfWalker.singleton.GetComponent<PlayerControlState>().rotationScale);
	}

	[Fact]
	public void SlowCardsGetTheLightTerrainAndNoShadows()
	{
		// This vendor and device name make DetermineSlowGraphicsCards report a slow card.
		Engine.GraphicsDeviceVendor = "Intel";
		Engine.GraphicsDeviceName = "Intel GMA 950";
		try
		{
			var host = World.InGame();
			Assert.True(DetermineSlowGraphicsCards.isSlow());
			// A slow card gets a terrain other than "Park" and no grayscale support.
			Assert.NotEqual("Park", Terrain.activeTerrain.terrainData.name);
			Assert.False(LevelData.grayscaleCapable);
			// Even preset 5 offers no shadow option and leaves the sun without shadows.
			host.Run("button Options", "click Game Settings", "set 1 5");
			Assert.DoesNotContain("Enable Shadows", string.Join("\n", Engine.screen));
			Assert.Equal(LightShadows.None, GameObject.Find("Sun single light").GetComponent<Light>().shadows);
		}
		finally
		{
			// The default device values are put back even if an assertion fails, so later tests do
			// not run as a slow card.
			Engine.GraphicsDeviceVendor = "Stand-in";
			Engine.GraphicsDeviceName = "Stand-in Graphics";
		}
	}

	[Fact]
	public void KeyboardLegendOpensOnHelpUnlessAnotherWindowHoldsTheLock()
	{
		var host = World.InGame();
		host.Run("button Help");
		Assert.Contains("== Basic Keyboard Controls ==", Engine.screen);
		Assert.False(HudShown());
		host.Run("click More Help");
		Assert.Contains("== Interface Help ==", Engine.screen);
		host.Run("click Close");
		Assert.True(HudShown());
		Assert.False(WindowManager.isLocked);
		// While Options holds the window lock, Help does not open the legend.
		host.Run("button Options", "button Help");
		Assert.DoesNotContain("== Basic Keyboard Controls ==", Engine.screen);
		host.Run("click Resume Game");
		// An active chat also blocks Help. The flag is cleared at once because it is static.
		ChatWindow.chatActive = true;
		host.Run("button Help");
		ChatWindow.chatActive = false;
		Assert.DoesNotContain("== Basic Keyboard Controls ==", Engine.screen);
		host.Run("frames 4500");
		Assert.Contains("  Compass", Engine.screen);
	}

	[Fact]
	public void StatsWindowShowsASnapshotAndNamesTheMate()
	{
		// Editor mode enables the F12 key, which gives the wolf a mate before the stats window
		// opens.
		Engine.IsEditor = true;
		try
		{
			var host = World.InGame();
			host.Run("key F12 down", "button Options", "click Player Stats");
			Assert.Contains("  Mate Name:", Engine.screen);
			// The stats window shows a snapshot of time in game, formatted as hh:mm:ss.
			Assert.Contains("  00:00:01", Engine.screen);
			// Done with a rejected name swaps in *NONAME* and keeps the window open.
			host.Run("set 1 badword2", "click Done");
			Assert.Contains("  #1 field: *NONAME*", Engine.screen);
			// Return accepts the name and writes it to both the mate's Physiology and its name
			// display, then goes back to Options.
			host.Run("set 1 Willow", "key Return up");
			Assert.Equal("Willow", WolfWalker.singleton.mate.GetComponent<Physiology>().creatureName);
			Assert.Equal("Willow", WolfWalker.singleton.mate.GetComponent<PlayerNameDisplay>().wolfName);
			Assert.Contains("== Options ==", Engine.screen);
		}
		finally { Engine.IsEditor = false; }
	}

	[Fact]
	public void DialogsLockTheWindowsAndTellTheirListenersWhenDone()
	{
		var host = World.InGame();
		var alerts = (QuestAlert)Object.FindObjectOfType(typeof(QuestAlert));
		// An alert has no OK button but still takes the window lock.
		alerts.ShowAlert(2);
		host.Run("frames 1");
		Assert.Contains("  Scents", Engine.screen);
		Assert.DoesNotContain("  <OK>", Engine.screen);
		Assert.True(WindowManager.isLocked);
		alerts.ShowDialog(3);
		host.Run("frames 1");
		Assert.Contains("  <OK>", Engine.screen);
		// Return dismisses the OK dialog and stops its drawing. Its listener then opens the
		// keyboard legend, which keeps the lock until it is closed.
		host.Run("key Return up");
		Assert.False(alerts.doGUIStuff);
		Assert.Contains("== Basic Keyboard Controls ==", Engine.screen);
		host.Run("click Close");
		Assert.False(WindowManager.isLocked);
		// With tutorials switched off, ShowTutorial draws nothing.
		alerts.showTutorials = false;
		alerts.ShowTutorial(1);
		Assert.False(alerts.doGUIStuff);
	}
}
