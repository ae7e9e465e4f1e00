/*
 * Title-scene scenarios driven through a text host. Each Run command (click, set, key, frames,
 * axis) feeds input, and the returned screen text is searched for buttons, fields and HUD lines. A
 * scenario either goes title → wolf customizer → saved wolf in level 1, or title → load list →
 * restored game in level 1. Save writes a real save file and changes its write time so the load
 * list order can be checked. PlayerPrefs, Application.loadedLevel and static singletons such as
 * WolfWalker.singleton carry state from one step to the next.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class TitleTests
{
	[Fact]
	public void TitleScreenSizesTheLogoPlaysTheStoredVolumeAndQuits()
	{
		World.Start(out _);
		// The volume is stored after World.Start but before Begin, so the theme music picks up 0.3
		// when the title starts.
		PlayerPrefs.SetFloat("Music Volume", 0.3f);
		var host = new Host();
		string title = host.Begin();
		foreach (string button in new[] { "<NEW SINGLE PLAYER>", "<LOAD SAVED GAME>", "<MULTIPLAYER>", "<QUIT>" })
			Assert.Contains(button, title);
		// The logo inset is centred on its anchor: x is minus half of the 1536 width, and y is
		// -384 for a height of 767.
		Assert.Equal(new Rect(-768, -384, 1536, 767), GameObject.Find("Logo").GetComponent<GUITexture>().pixelInset);
		var music = GameObject.Find("Theme-Music").GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		Assert.Equal(0.3f, music.volume);
		// Quitting shows up in two places: a "(quit)" marker in the returned text and the host's
		// Quit flag.
		Assert.Contains("(quit)", host.Run("click QUIT"));
		Assert.True(host.Quit);
	}

	[Fact]
	public void CustomizingAWolfRebalancesTheBonusAndGoesBack()
	{
		var host = World.Start(out _);
		Assert.Contains("== Customize Your Wolf ==", host.Run("click NEW SINGLE PLAYER"));
		// The name field keeps only eight characters, so "Moonlight" becomes "Moonligh".
		Assert.Contains("#1 field: Moonligh", host.Run("set 1 Moonlight"));
		// The three bonus sliders #5–#7 share a fixed total of 1.5. Raising #5 from 0.5 to 0.7
		// takes 0.1 from each of the other two, which gives 0.7 + 0.4 + 0.4.
		string screen = host.Run("set 5 0.7");
		Assert.Contains("#6 slider: 0.4 (1..0)", screen);
		Assert.Contains("#7 slider: 0.4 (1..0)", screen);
		// Raising #6 to 0.6 takes the whole difference from #7: 0.7 + 0.6 + 0.2 still sums to 1.5,
		// and #5 keeps its value.
		screen = host.Run("set 6 0.6");
		Assert.Contains("#7 slider: 0.2 (1..0)", screen);
		screen = host.Run("click Reset Bonus");
		Assert.Equal(3, screen.Split('\n').Count(l => l.Contains("slider: 0.5 (1..0)")));
		// Sex toolbar index 1 is Female, and a female wolf is scaled to 0.9.
		host.Run("set 8 1");
		Assert.Equal(0.9f, GameObject.Find("WolfPlayer").transform.localScale.x, 3);
		// A request of 1 for #5 is clamped to 0.9.
		Assert.Contains("#5 slider: 0.9 (1..0)", host.Run("set 5 1"));
		// Pelt toolbar index 3 is the fourth thumbnail, pelt_white.
		host.Run("set 2 3");
		Assert.Equal("pelt_white", GameObject.Find("Wolf").GetComponent<SkinnedMeshRenderer>().material.mainTexture.name);
		screen = host.Run("key Escape up");
		Assert.DoesNotContain("Customize Your Wolf", screen);
		Assert.Contains("<NEW SINGLE PLAYER>", screen);
		// Re-entering the customizer offers Go Back, which also returns to the title.
		Assert.Contains("<Go Back>", host.Run("click NEW SINGLE PLAYER"));
		Assert.DoesNotContain("Customize Your Wolf", host.Run("click Go Back"));
	}

	[Fact]
	public void AnEmptyOrBadNameIsReplacedBeforeTheWolfIsSaved()
	{
		var host = World.Start(out _);
		// The first Save click does not start the game; it swaps the rejected name for *NONAME*
		// and leaves the player on the customizer.
		host.Run("click NEW SINGLE PLAYER", "set 1 badword1");
		Assert.Contains("#1 field: *NONAME*", host.Run("click Save Wolf & Play Game"));
		// An empty name is replaced with the same placeholder, and the level is still not loaded.
		host.Run("set 1");
		Assert.Contains("#1 field: *NONAME*", host.Run("click Save Wolf & Play Game"));
		Assert.Equal(0, Application.loadedLevel);
		// Only a click with an accepted name loads level 1, and that name is then stored as "Wolf
		// Name".
		host.Run("click Save Wolf & Play Game");
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("*NONAME*", PlayerPrefs.GetString("Wolf Name"));
	}

	[Fact]
	public void NewSinglePlayerGameMakesTheCustomisedWolfAtTheSpawnPoint()
	{
		var host = World.Start(out _);
		// Index 1 of #8 is Female and pelt index 2 is brown. The speed and stamina asserts below
		// expect bonuses of 0.7 and 0.3.
		host.Run("click NEW SINGLE PLAYER", "set 1 Luna", "set 8 1", "set 2 2", "set 7 0.7", "click Save Wolf & Play Game");
		Assert.Contains("(hud) Wolf Displays: Luna", host.Run("frames 2"));
		var wolf = WolfWalker.singleton;
		World.Near(new Vector3(1000, 0, 1000), wolf.transform.position);
		var phys = wolf.GetComponent<Physiology>();
		Assert.Equal(Sex.Female, phys.sex);
		Assert.Equal("Luna", phys.creatureName);
		Assert.Equal("pelt_brown", wolf.GetComponentInChildren(typeof(SkinnedMeshRenderer)).GetComponent<Renderer>().material.mainTexture.name);
		Assert.Equal(0.9f, wolf.transform.localScale.x, 3);
		// Gallop speed is 10 × (0.8 + 0.4 × speed bonus), so a bonus of 0.7 gives 10.8. The
		// stamina energy modifier is 1.2 − 0.4 × stamina bonus, so 0.3 gives 1.08.
		Assert.Equal(10 * (0.8f + 0.4f * 0.7f), wolf.gallopSpeed, 3);
		Assert.Equal(1.2f - 0.4f * 0.3f, phys.staminaEnergyModifier, 3);
		// The HUD meters read the same Physiology that belongs to the spawned wolf.
		Assert.Same(phys, ((WolfMeters)Object.FindObjectOfType(typeof(WolfMeters))).phys);
		host.Run("axis Vertical 1", "frames 20", "axis Vertical 0");
		World.Near(wolf.transform.position, CompassController.main.transform.position);
		Assert.Equal("Luna", PlayerPrefs.GetString("Wolf Name"));

		// Options → New Game reopens the customizer, which is filled in again from the stored
		// choices.
		host.Run("click OK", "click Close", "button Options", "click New Game", "click NEW SINGLE PLAYER");
		host.Run("frames 1");
		Assert.Contains("  #1 field: Luna", Engine.screen);
		Assert.Contains("  #2 toolbar 2: pelt_gray_thumb | pelt_black_thumb | pelt_brown_thumb | pelt_white_thumb", Engine.screen);
		Assert.Contains("  #8 toolbar 1: Male | Female", Engine.screen);
	}

	/// <summary>
	/// Writes one save file with a male player wolf, a mate whose sex is left unset, stranger
	/// statistics, two carcasses and a dead stranger wolf. The file's write time is then set, so
	/// the load list order is under the test's control.
	/// </summary>
	static void Save(string name, System.DateTime written, Vector3 at, string wolfName)
	{
		var save = SaveGameFacade.NewSave(Path.Combine(LoadSaveGame.savePath, name + World.SaveExtension));
		var wolf = new SaveGameFacade.Wolf { location = at, rotation = Quaternion.Euler(0, 90, 0), sex = Sex.Male, name = wolfName, health = 40, energy = 0.5f, peltIndex = 1, speed = 0.9f, strength = 0.3f, stamina = 0.3f, size = 1.02f };
		var mate = new SaveGameFacade.Wolf { name = "Willow", health = 70, energy = 1, peltIndex = 3 };
		save.pcData = new SaveGameFacade.PCData { wolf = wolf, experience = 120, stats = new SaveGameFacade.WolfStats { carcassesFed = 3, deaths = 1, timeInGame = 600 }, mate = new SaveGameFacade.MateData { wolf = mate } };
		save.pcData.npcsMetData.Add(new SaveGameFacade.StrangerStatistics { triggerName = "Stranger Pack", npcsMet = 2, dispersalThreshold = 5 });
		save.carcasses.Add(new SaveGameFacade.Carcass { location = new Vector3(960, 0, 1040), foodValue = 40 });
		save.carcasses.Add(new SaveGameFacade.Carcass { location = new Vector3(1900, 0, 1100), foodValue = 90 });
		save.strangerWolves.Add(new SaveGameFacade.StrangerWolf { packName = "Stranger Pack", name = "Ash", isAlive = false });
		save.Persist();
		// This runs after Persist, because writing the file would otherwise set its own time.
		File.SetLastWriteTime(Path.Combine(LoadSaveGame.savePath, name + World.SaveExtension), written);
	}

	[Fact]
	public void LoadingASavedGameRestoresTheWolfMateCarcassesStatsAndStrangers()
	{
		var host = World.Start(out _);
		Save("older", new System.DateTime(2026, 12, 1, 9, 30, 0), new Vector3(1200, 0, 900), "Kiba");
		Save("newer", new System.DateTime(2026, 12, 10, 9, 30, 0), new Vector3(900, 0, 900), "Nova");
		string list = host.Run("click LOAD SAVED GAME");
		// The load list shows the newest file first and prints each write time in the "g" format.
		Assert.True(list.IndexOf("<newer>") < list.IndexOf("<older>"));
		Assert.Contains(new System.DateTime(2026, 12, 1, 9, 30, 0).ToString("g"), list);
		Assert.DoesNotContain("Load Game", host.Run("key Escape up"));
		host.Run("click LOAD SAVED GAME");
		Assert.DoesNotContain("Load Game", host.Run("click Cancel"));
		// "older" holds Kiba at (1200, 0, 900) with a speed bonus of 0.9.
		host.Run("click LOAD SAVED GAME", "click older", "click Load", "frames 3");

		Assert.Equal(1, Application.loadedLevel);
		var wolf = WolfWalker.singleton;
		World.Near(new Vector3(1200, 0, 900), wolf.transform.position);
		var phys = wolf.GetComponent<Physiology>();
		Assert.Equal("Kiba", phys.creatureName);
		Assert.Equal(40, phys.health);
		Assert.Equal(120, phys.experience);
		// 10 × (0.8 + 0.4 × 0.9) = 11.6.
		Assert.Equal(10 * (0.8f + 0.4f * 0.9f), wolf.gallopSpeed, 3);
		Assert.Equal(1.02f, wolf.transform.localScale.x, 3);
		var mate = wolf.mate.GetComponent<Physiology>();
		Assert.Equal("Willow", mate.creatureName);
		// The saved mate carries no sex, but it is restored as female.
		Assert.Equal(Sex.Female, mate.sex);
		Assert.Equal(70, mate.health);
		Assert.True(GameObject.Find("wolfMateStatus").active);
		// Health 40 is drawn as meter frame 004 and energy 0.5 as frame 005.
		Assert.Contains("(hud) Health Meter: [wolfmeter_health/newhealth004]", host.Run("frames 40"));
		Assert.Contains("(hud) Energy Meter: [wolfmeter_energy/newstrength005]", Engine.screen);
		// Standing next to the first saved carcass spawns it; only that one exists, with its saved
		// 40 food points.
		wolf.transform.position = new Vector3(960, 0, 1036);
		host.Run("frames 5");
		var carcasses = Object.FindObjectsOfType(typeof(Carcass)).Cast<Carcass>().ToList();
		Assert.Single(carcasses);
		Assert.Equal(40, carcasses[0].foodPoints);
		Assert.Equal(3, MissionFSM.main.GetPlayerStats().carcassesFed);
		Assert.True(GameObject.Find("Ash").GetComponent<NPCWolfDefinition>().isDead);
		Assert.Equal(2, ((StrangerWolfTrigger)Object.FindObjectOfType(typeof(StrangerWolfTrigger))).GetNPCsMet());
	}
}
