/*
 * World scenarios for the spawned wolf, run frame by frame from World.InGame. The tests cover
 * carcass triggers and scavengers, biting prey and scavengers, energy use, HUD meters and name
 * tags, the prey panel, scent trails, grizzly attack zones, editor teleports and the tree-shadow
 * capture scene. Place moves the wolf directly; a following "frames" run lets triggers and mouse
 * picking notice the new position. MissionFSM.main's state name and player stats record what
 * happened. Coyotes are counted in threes because each coyote registration spawns a pack of three.
 */
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class WorldTests
{
	/// <summary>
	/// The player's Physiology, read again on each use so it follows whatever WolfWalker.singleton
	/// currently is.
	/// </summary>
	static Physiology Player { get { return WolfWalker.singleton.GetComponent<Physiology>(); } }

	/// <summary>
	/// Teleports the player and sets its heading about the vertical axis, in degrees.
	/// </summary>
	static void Place(Vector3 position, float heading)
	{
		WolfWalker.singleton.transform.position = position;
		WolfWalker.singleton.transform.rotation = Quaternion.Euler(0, heading, 0);
	}

	[Fact]
	public void EnteringTheCarcassTriggerSpawnsTheCarcassThenScavengersAndEatingItCreditsTheWolf()
	{
		var host = World.InGame();
		// A coyote spawn delay of 1 keeps the wait for scavengers short.
		GameObject.Find("Carcass Trigger").GetComponent<CarcassTrigger>().maxCoyoteSpawnDelay = 1;
		host.Run("axis Horizontal -1", "frames 23", "axis Horizontal 0", "axis Vertical 1", "frames 270", "axis Vertical 0");
		var carcass = (Carcass)Object.FindObjectOfType(typeof(Carcass));
		World.Near(new Vector3(960, 0, 1040), carcass.transform.position);
		Assert.NotNull(GameObject.Find("Plume"));
		host.Run("frames 260");
		// The plume marking the new carcass is gone after 260 frames.
		Assert.Null(GameObject.Find("Plume"));

		// Damage leaves 70 health. Eating for 158 frames brings the wolf back to 100 and leaves 68
		// food points.
		Player.Damage(30);
		host.Run(World.MouseAt(carcass.transform.position));
		host.Run("button Bite", "frames 158");
		Assert.Equal(1, MissionFSM.main.GetPlayerStats().carcassesFed);
		Assert.Equal(68, carcass.foodPoints, 1);
		Assert.Equal(100, Player.health);
		Assert.Equal("carcass_opened", carcass.GetComponent<Renderer>().material.mainTexture.name);
		Assert.Equal("stage2", carcass.GetComponent<Animation>().playing);
		host.Run("frames 50");
		Assert.Contains("[You're Full!]", Engine.screen);
		Assert.Equal("DefendCarcass", MissionFSM.main.CurrentState().StateName());
		// A coyote registration makes three CoyoteFSMs, so three coyotes plus zero grizzlies, or
		// zero coyotes plus one grizzly, both give exactly one scavenger group.
		Assert.Equal(1, Object.FindObjectsOfType(typeof(CoyoteFSM)).Length / 3 + Object.FindObjectsOfType(typeof(GrizzlyFSM)).Length);
		host.Run("frames 300");
		// The eaten carcass sinks below y = 0 before it is removed. After that the mission returns
		// to Explore and the coyotes go.
		Assert.True(carcass.vanishing);
		Assert.True(carcass.transform.position.y < 0);
		host.Run("frames 150");
		Assert.Null(Object.FindObjectOfType(typeof(Carcass)));
		Assert.Equal("Explore", MissionFSM.main.CurrentState().StateName());
		Assert.Empty(Object.FindObjectsOfType(typeof(CoyoteFSM)));
	}

	[Fact]
	public void BitingHurtsWhileHeldInRangeAndAKillCountsByKindAndLeavesAnElkCarcass()
	{
		var host = World.InGame();
		var elk = GameObject.Find("Elk 0");
		// The elk is stopped and given 20 health so a few bites kill it.
		elk.GetComponent<BoidBase>().maxSpeed = 0;
		var phys = elk.GetComponent<Physiology>();
		phys.maxHealth = phys.health = 20;
		// From 8 units away the bite misses and health stays 20. At 4 units it hits.
		Place(elk.transform.position - new Vector3(0, 0, 8), 0);
		host.Run("frames 1");
		host.Run(World.MouseAt(elk.transform.position), "button Bite");
		Assert.Equal(20, phys.health);
		Place(elk.transform.position - new Vector3(0, 0, 4), 0);
		host.Run("frames 1");
		host.Run(World.MouseAt(elk.transform.position), "button Bite down", "frames 50");
		// 20 − 10 − 51 × 0.1 = 4.9: 10 for the first hit, then 0.1 for each of 51 frames held,
		// counting the press frame and the 50 that follow.
		Assert.Equal(20 - 10 - 51 * 0.1f, phys.health, 2);
		Assert.InRange(((PreyData)Object.FindObjectOfType(typeof(PreyData))).lifeMeter.pixelInset.xMax, 50f, 150f);
		// Releasing the button stops the damage, so health holds at 4.9.
		host.Run("button Bite up", "frames 20");
		Assert.Equal(20 - 10 - 51 * 0.1f, phys.health, 2);
		Vector3 fell = elk.transform.position;
		host.Run("button Bite down", "button Bite up", "button Options", "click Player Stats");
		Assert.Null(GameObject.Find("Elk 0"));
		var stats = MissionFSM.main.GetPlayerStats();
		Assert.Equal(new[] { 1, 1, 0 }, new[] { stats.elkHunts, stats.cowElkKilled, stats.bullElkKilled });
		// Each stats value is drawn on the line after its label.
		Assert.Equal("1", Engine.screen[Engine.screen.IndexOf("  Cow Elk Killed:") + 1].Trim());

		var carcass = (Carcass)Object.FindObjectOfType(typeof(Carcass));
		World.Near(fell, carcass.transform.position);
		host.Run("click Done", "click Resume Game", World.MouseAt(fell), "button Bite", "frames 50");
		Assert.Equal(1, stats.carcassesFed);
		Assert.True(carcass.foodPoints < 100);

		// Each scavenger's target health is cut to 5 so one bite ends it. The grizzly counts as
		// chased away and the coyote as killed.
		foreach (var prefab in new[] { MissionFSM.main.grizzlyPrefab, MissionFSM.main.coyotePackPrefab })
		{
			var scavenger = (GameObject)Object.Instantiate(prefab, WolfWalker.singleton.transform.position + Vector3.forward * 3, Quaternion.identity);
			var zone = (ActionZone)scavenger.GetComponentInChildren(typeof(ActionZone));
			zone.target.GetComponent<Physiology>().health = 5;
			host.Run("frames 1");
			host.Run(World.MouseAt(zone.transform.position), "button Bite");
		}
		Assert.Equal(new[] { 1, 1 }, new[] { stats.grizzliesChasedAway, stats.coyotesKilled });
	}

	[Fact]
	public void MovingSpendsEnergyByTheStaminaBonusAndStandingGivesItBack()
	{
		// The loop starts a fresh game for stamina bonus 0 and then 1, each time running about the
		// same distance.
		var left = new float[2];
		var meter = new string[2];
		Host host = null;
		for (int stamina = 0; stamina < 2; stamina++)
		{
			host = World.Start(out _);
			host.Run("click NEW SINGLE PLAYER", "set 1 Luna", "set 6 " + stamina, "click Save Wolf & Play Game", "frames 3", "click OK", "click Close");
			// The frame count is 60 ÷ (gallop speed × frame time), so both wolves cover about 60
			// units.
			host.Run("axis Vertical 1", "frames " + (int)(60 / (WolfWalker.singleton.gallopSpeed * Time.deltaTime)), "axis Vertical 0");
			meter[stamina] = Engine.screen.Single(l => l.StartsWith("(hud) Energy Meter"));
			host.Run("button Options", "click Save Game", "set 1 walk", "click Save");
			// The energy left is read from a save file written right after the run.
			left[stamina] = SaveGameFacade.ReadSave(Path.Combine(LoadSaveGame.savePath, "walk" + World.SaveExtension)).pcData.wolf.energy;
		}
		// Energy drops by 0.005 per unit times the stamina modifier: 1 − 60 × 0.005 × 1.2 = 0.64
		// for stamina 0, and 1 − 0.24 = 0.76 for stamina 1.
		Assert.Equal(1 - 60 * 0.005f * 1.2f, left[0], 2);
		Assert.Equal(1 - 60 * 0.005f * 0.8f, left[1], 2);
		Assert.NotEqual(meter[0], meter[1]);
		// 200 frames standing still give back about 0.1 energy.
		host.Run("click Resume Game", "frames 200");
		Assert.InRange(Player.energy, left[1] + 0.09f, left[1] + 0.11f);
	}

	[Fact]
	public void LeavingTheTriggerCancelsTheDefenceAndFarScavengersGo()
	{
		// A fixed seed makes the scavenger rolls repeat from run to run.
		UnityEngine.Random.seed = 5;
		var host = World.InGame();
		var trigger = GameObject.Find("Carcass Trigger").GetComponent<CarcassTrigger>();
		Place(new Vector3(960, 0, 1036), 0);
		host.Run("frames 2", "frames 300");
		// The wolf turns away and stands outside the trigger. Over 600 frames the exit is recorded
		// and all scavengers leave.
		Place(new Vector3(960, 0, 1010), 180);
		host.Run("frames 600");
		Assert.True(trigger.playerExited);
		Assert.Equal(0, Object.FindObjectsOfType(typeof(CoyoteFSM)).Length + Object.FindObjectsOfType(typeof(GrizzlyFSM)).Length);

		trigger.playerExited = false;
		MissionFSM.main.RegisterStandaloneCarcass(((Carcass)Object.FindObjectOfType(typeof(Carcass))).transform, 30, trigger.gameObject, CreatureType.Coyote);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(CoyoteFSM)).Length);
		Place(new Vector3(960, 0, 1035), 0);
		host.Run("frames 2");
		// Stepping just outside ends the defence state but keeps the coyotes. Only moving far away
		// (next) removes them.
		Place(new Vector3(960, 0, 1020), 0);
		host.Run("frames 2");
		Assert.Equal("Explore", MissionFSM.main.CurrentState().StateName());
		Assert.Equal(3, Object.FindObjectsOfType(typeof(CoyoteFSM)).Length);
		Place(new Vector3(900, 0, 1000), 0);
		host.Run("frames 2");
		Assert.Empty(Object.FindObjectsOfType(typeof(CoyoteFSM)));
	}

	[Fact]
	public void MetersFollowThePlayerAndTheMateStatusFollowsTheMate()
	{
		var host = World.InGame();
		// 50 health is drawn as meter frame 005.
		Player.Damage(50);
		Assert.Contains("(hud) Health Meter: [wolfmeter_health/newhealth005]", host.Run("frames 1"));
		var meters = (WolfMeters)Object.FindObjectOfType(typeof(WolfMeters));
		meters.SetMateStatus(true);
		var mate = MissionFSM.main.InstantiateMate(WolfWalker.singleton.transform, new Vector3(1005, 0, 1000));
		host.Run("frames 2");
		Assert.Contains("(hud) wolfMateStatus: [mate_heart]", Engine.screen);
		Assert.Contains("(hud) wolfMateStatusBG: [mate_status_bg]", Engine.screen);
		mate.GetComponent<Physiology>().Damage(40);
		// After the mate loses 40 health, its heart icon is drawn at alpha 0.3.
		Assert.Equal(0.3f, GameObject.Find("wolfMateStatus").GetComponent<GUITexture>().color.a, 3);
	}

	[Fact]
	public void NameTagsToggleOverThePlayerAndMateButNotWhileChatting()
	{
		var host = World.InGame();
		var mate = MissionFSM.main.InstantiateMate(WolfWalker.singleton.transform, new Vector3(1003, 0, 1005));
		mate.GetComponent<PlayerNameDisplay>().wolfName = "Willow";
		host.Run("frames 2", "button Player Info Toggle");
		Assert.Contains("Luna", Engine.screen);
		Assert.Contains("Willow", Engine.screen);
		// While chat is active the toggle is ignored, so the names stay shown. The next toggle
		// hides them.
		ChatWindow.chatActive = true;
		host.Run("button Player Info Toggle");
		ChatWindow.chatActive = false;
		Assert.Contains("Luna", Engine.screen);
		host.Run("button Player Info Toggle");
		Assert.DoesNotContain("Luna", Engine.screen);
	}

	[Fact]
	public void PreyDataShowsTheZoneUnderTheMouse()
	{
		var host = World.InGame();
		var elk = GameObject.Find("Elk 0");
		Place(elk.transform.position - new Vector3(0, 0, 12), 0);
		host.Run("frames 1");
		host.Run(World.MouseAt(elk.transform.position));
		Assert.Contains("(hud) Prey Data: Cow Elk", Engine.screen);
		Assert.Contains("(hud) Prey Data: [lifebar]", Engine.screen);
		var arrow = GameObject.Find("Target Arrow");
		// Over the elk's zone the arrow sits at z = −10. Over a stranger wolf (below) there is no
		// arrow.
		Assert.Equal(-10, arrow.transform.position.z);
		elk.GetComponent<Physiology>().Damage(100);
		host.Run("frames 10");
		// After 100 damage the elk's life bar ends between 100 and 115 pixels.
		Assert.InRange(((PreyData)Object.FindObjectOfType(typeof(PreyData))).lifeMeter.pixelInset.xMax, 100f, 115f);

		var ash = GameObject.Find("Ash");
		Place(ash.transform.position - new Vector3(0, 0, 12), 0);
		host.Run("frames 1");
		host.Run(World.MouseAt(ash.transform.position));
		Assert.Contains("(hud) Prey Data: Stranger Pack Male", Engine.screen);
		Assert.Null(GameObject.Find("Target Arrow"));
		// Moving the mouse off every zone clears all Prey Data lines.
		host.Run("mouse 0 0");
		Assert.DoesNotContain(Engine.screen, l => l.StartsWith("(hud) Prey Data"));
	}

	[Fact]
	public void ScentViewShowsTheScentLookedAtAndItsAge()
	{
		var host = World.InGame();
		host.Run("frames 400");
		var scents = Object.FindObjectsOfType(typeof(ScentInfo));
		// No scent objects exist before scent view is turned on, even after 400 frames.
		Assert.Empty(scents);
		host.Run("button Scent");
		var trail = Object.FindObjectsOfType(typeof(ScentInfo)).Cast<ScentInfo>().Where(s => s.descriptor.Contains("Elk")).OrderBy(s => s.timeLaid).Last();
		Assert.Equal(Layers.scent, trail.gameObject.layer);
		Assert.True(trail.GetComponent<CapsuleCollider>().isTrigger);
		// Standing 4.5 units behind the newest elk scent, facing it, shows its descriptor in
		// brackets and an age of "Just Now".
		Place(trail.transform.position - new Vector3(0, 0, 4.5f), 0);
		host.Run("frames 2");
		Assert.Contains(Engine.screen, l => l.Contains("Elk") && l.StartsWith("["));
		Assert.Contains("Just Now]", Engine.screen);
		// Facing away from all trails shows "[No Scent]", while a territory marker scent exists.
		// Turning scent view off removes every scent object.
		Place(new Vector3(1000, 0, 900), 180);
		host.Run("frames 60");
		Assert.Contains("[No Scent]", Engine.screen);
		Assert.Contains(Object.FindObjectsOfType(typeof(ScentInfo)).Cast<ScentInfo>(), s => s.descriptor == "Territory Marker");
		host.Run("button Scent");
		Assert.DoesNotContain("[No Scent]", Engine.screen);
		Assert.Empty(Object.FindObjectsOfType(typeof(ScentInfo)));
	}

	[Fact]
	public void ScentTrailsNameTheCreatureAndExpire()
	{
		var host = World.InGame();
		var elk = GameObject.Find("Elk 1");
		// 170 damage gives the elk's trail the low-health descriptor. Particle lifetime 5 means
		// each weak scent is at most about 5.6 seconds old.
		elk.GetComponent<Physiology>().Damage(170);
		elk.GetComponentInChildren(typeof(ParticleEmitter)).GetComponent<ParticleEmitter>().maxEnergy = 5;
		host.Run("button Scent", "frames 200");
		var laid = Object.FindObjectsOfType(typeof(ScentInfo)).Cast<ScentInfo>().Where(s => s.descriptor.StartsWith("Male Elk")).ToList();
		Assert.NotEmpty(laid);
		var weak = laid.Where(s => s.descriptor == "Male Elk\nVery Low Health!").ToList();
		Assert.NotEmpty(weak);
		Assert.All(weak, s => Assert.True(s.timeLaid > Time.time - 5.6f));
	}

	[Fact]
	public void GrizzlyAttackZoneBitesWhatIsInsideAndDeathReachesTheZones()
	{
		var host = World.InGame();
		var wolf = WolfWalker.singleton.transform;
		// The grizzly stands 1.5 units behind the wolf. The hare is 1 unit behind, so both are
		// inside the attack zone.
		var grizzly = (GameObject)Object.Instantiate(MissionFSM.main.grizzlyPrefab, wolf.position + Vector3.back * 1.5f, Quaternion.identity);
		var hare = new GameObject("Hare").AddComponent<Physiology>();
		hare.transform.position = wolf.position + Vector3.back;
		hare.gameObject.AddComponent<SphereCollider>();
		host.Run("frames 2");
		var attack = grizzly.GetComponentInChildren(typeof(AttackZone)).GetComponent<AttackZone>();
		Assert.Equal(100, Player.health);
		attack.attacking = true;
		host.Run("frames 50");
		// 100 − 5 − 3 × 49 × 0.02 = 92.06. The hare, bitten the same way, ends at the same health.
		Assert.Equal(100 - 5 - 3 * 49 * 0.02f, Player.health, 2);
		Assert.Equal(Player.health, hare.health, 2);
		attack.attacking = false;
		Object.Destroy(grizzly);

		MissionFSM.main.PlaceCarcass(wolf.position, 100);
		host.Run("frames 1");
		var trigger = GameObject.Find("Carcass Trigger");
		// A bear defence for the new carcass harms the player over 700 frames, taking at least 5
		// health without killing.
		MissionFSM.main.RegisterStandaloneCarcass(((Carcass)Object.FindObjectOfType(typeof(Carcass))).transform, 100, trigger, CreatureType.Bear);
		float before = Player.health;
		host.Run("frames 700");
		Assert.InRange(Player.health, 1f, before - 5);

		var elk = GameObject.Find("Elk 2");
		var zone = elk.transform.Find("Zone");
		elk.GetComponent<Physiology>().Damage(500);
		host.Run("frames 1");
		// A dying elk loses both its zone's ActionZone and its Collider within one frame.
		Assert.True(elk.GetComponent<DeadState>().IsDying());
		Assert.Null(zone.GetComponent<ActionZone>());
		Assert.Null(zone.GetComponent<Collider>());
	}

	[Fact]
	public void TeleportsCycleTheWolfInTheEditorOnly()
	{
		// Each Jump in editor mode moves to the next teleport. The third press keeps the wolf
		// where it is, and social mode becomes active.
		Engine.IsEditor = true;
		try
		{
			var host = World.InGame();
			host.Run("button Jump");
			World.Near(new Vector3(1380, 0, 800), WolfWalker.singleton.transform.position);
			host.Run("button Jump");
			World.Near(new Vector3(1185, 0, 1185), WolfWalker.singleton.transform.position);
			Assert.True(MissionFSM.main.GetSocialActive());
			host.Run("button Jump");
			World.Near(new Vector3(1185, 0, 1185), WolfWalker.singleton.transform.position);
			host.Run("key F12 down");
			var mate = WolfWalker.singleton.mate.GetComponent<Physiology>();
			Assert.Equal(Sex.Female, mate.sex);
			Assert.Equal("Test mate", mate.creatureName);
			Vector3 made = mate.transform.position;
			host.Run("axis Vertical 1", "frames 100", "axis Vertical 0");
			Vector3 wolf = WolfWalker.singleton.transform.position;
			// After 100 frames of the wolf running, the mate has closed the gap by more than 2
			// units.
			Assert.True((mate.transform.position - wolf).magnitude < (made - wolf).magnitude - 2);
		}
		finally { Engine.IsEditor = false; }
		// Outside the editor there is no Teleports object, and Jump leaves the wolf at the spawn
		// point.
		World.InGame().Run("button Jump");
		Assert.Null(Object.FindObjectOfType(typeof(Teleports)));
		World.Near(new Vector3(1000, 0, 1000), WolfWalker.singleton.transform.position);
	}

	[Fact]
	public void TreeShadowSceneCapturesTenRowsOfTenTiles()
	{
		string cwd = Directory.GetCurrentDirectory();
		var host = World.Start(out _);
		// The capture scene writes its tiles relative to the working directory, which is restored
		// in the finally block.
		Directory.SetCurrentDirectory(Engine.DataFolder);
		try
		{
			host.Begin(2);
			// After 2510 frames there are ten row folders of ten PNG tiles each, with row9/column9
			// as the last.
			host.Run("frames 2510");
			Assert.Equal(10, Directory.GetDirectories(".", "Tree_Shadow_Tiles_row*").Length);
			Assert.Equal(100, Directory.GetFiles(".", "*.png", SearchOption.AllDirectories).Length);
			Assert.True(File.Exists("Tree_Shadow_Tiles_row9/" + new TreeShadowCapturer().baseName + "__row9_column9.png"));
		}
		finally { Directory.SetCurrentDirectory(cwd); }
	}
}
