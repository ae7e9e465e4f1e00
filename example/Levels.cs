/*
 * Register hands the engine one builder per level index, and the engine's LoadLevelNow runs that
 * builder before it wakes the behaviours it made. Each builder creates objects through Make, adds
 * components and fills their fields. Engine.Prefab makes the templates that scene scripts hold:
 * the player and mate wolves here, the carcass, coyote pack and grizzly in GameWorld. Shared
 * read-only data is the Pelts list and DialogTexts. Ground is seeded, so every level that calls it
 * gets the same tree layout. Every builder makes its own GUISkin, and both Title and GameWorld
 * make their own alert object.
 */
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The scene content of the engine's level files, built in code: level 0 is the title screen,
/// level 1 the game world with the prefabs the game instantiates, level 2 the editor's tree shadow
/// scene. Art is a blank placeholder.
/// </summary>
public static class Levels
{
	/// <summary>
	/// One array instance is assigned to every WolfPelts built here, so an in-place change to one
	/// component's array shows in all of them.
	/// </summary>
	static readonly string[] Pelts = { "pelt_gray", "pelt_black", "pelt_brown", "pelt_white" };

	/// <summary>
	/// Call this before Engine.Start or any level load, because LoadLevelNow indexes the registered
	/// builders and throws KeyNotFoundException for an index with no builder. Registering an index
	/// again replaces its builder.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterLevel(0, Title);
		Engine.RegisterLevel(1, GameWorld);
		Engine.RegisterLevel(2, TreeShadows);
	}

	static GameObject Make(string name, Vector3 position = default, GameObject parent = null)
	{
		var g = new GameObject(name);
		// The parent is set before the position, so the position written next is a world position
		// whatever the parent's own placement. For example, Pelt passes the wolf's own position
		// and the child lands on the wolf.
		if (parent != null) g.transform.parent = parent.transform;
		g.transform.position = position;
		return g;
	}

	static TextAsset Text(string text) { return new TextAsset { text = text }; }
	/// <summary>
	/// The texture only carries a name. No pixel data is set, so all art here is blank.
	/// </summary>
	static Texture2D Art(string name) { return new Texture2D { name = name }; }

	/// <summary>
	/// The collider is returned so that callers can reach its gameObject, as Scavenger does for its
	/// attack zone.
	/// </summary>
	static SphereCollider Sphere(GameObject g, float radius, bool trigger)
	{
		var c = g.AddComponent<SphereCollider>();
		c.radius = radius;
		c.isTrigger = trigger;
		return c;
	}

	static void Body(GameObject g, float radius, float length)
	{
		var c = g.AddComponent<CapsuleCollider>();
		// In Unity, direction 2 lays the capsule along the local z axis, so length runs from front
		// to back rather than upward.
		c.direction = 2;
		c.radius = radius;
		c.height = length;
		// Raising the centre by the radius puts the capsule's underside at the object's origin.
		// With radius 0.4 the centre is at y 0.4 and the lowest point at y 0.
		c.center = new Vector3(0, radius, 0);
		g.AddComponent<Rigidbody>();
	}

	/// <summary>The skin's custom styles, with the gray and tint ramps at 1 and 8 and the keyboard legend at 28.</summary>
	static GUISkin Skin()
	{
		// There are sixteen names, which fill styles 0 to 15. The code sets two positions by
		// index: style 1 takes the gray ramp and style 8 the tint ramp. Reordering this list moves
		// those names away from the backgrounds set below.
		string[] names = { "button_flex", "grayramp_horizontalslider", "ramp_horizontalsliderthumb", "centered_label", "pelt_icon",
			"small_text", "small_text_hilite", "button_selected", "tintramp_horizontalslider", "button_disabled", "label_centered_white",
			"blank_bg", "frame", "title", "plain_box", "player_name" };
		var skin = new GUISkin { name = "Game Skin" };
		skin.window.padding.left = 8;
		// Styles 0 to 15 take their name from the list, 16 to 27 are named "unused", and 28 is
		// "keyboard_legend". For i = 28 the first test fails (28 ≥ 16) and the second picks the
		// legend; for i = 20 it gives "unused". The count of 29 keeps the legend at 28.
		skin.customStyles = Enumerable.Range(0, 29).Select(i => new GUIStyle(i < names.Length ? names[i] : i == 28 ? "keyboard_legend" : "unused")).ToArray();
		skin.customStyles[1].normal.background = Art("grayramp");
		skin.customStyles[8].normal.background = Art("tintramp");
		return skin;
	}

	/// <summary>
	/// Each row is a heading and a body. Alerts turns the rows into content entries in this same
	/// order.
	/// </summary>
	static readonly string[][] DialogTexts =
	{
		new[] { "Welcome", "You are a young wolf in the park. Explore, hunt and find a mate." },
		new[] { "Hunting", "Point at an elk and bite to attack it." },
		new[] { "Scents", "Press the Scent key to smell the trails of the animals around you." },
		new[] { "Multiplayer", "You are in a multiplayer game. Your pack mates' names show above them." },
		new[] { "Hunting Basics", "Loading the park. Hunt elk, eat from your kills and defend them from scavengers." },
		new[] { "Connection Failed", "Your wolf could not join the game. You will go back to the start menu." },
		new[] { "Carcass", "You found a carcass. Eat to regain health." },
		new[] { "Scavengers", "Scavengers are coming for your carcass. Defend it!" },
		new[] { "Compass", "The compass shows your heading and where your mate is." },
		new[] { "Login Not Accepted", "The community did not accept that username and password." },
		new[] { "Not Allowed", "You are not allowed to join this game." },
		new[] { "Game Closed", "The host closed the game. You will go back to the start menu." },
		new[] { "No Answer", "The community sign-in did not answer. Please try again later." },
	};

	static QuestAlert Alerts(GUISkin skin)
	{
		var alert = Make("Quest Alert").AddComponent<QuestAlert>();
		alert.guiSkin = skin;
		alert.icon = Art("alert_icon");
		// Each body string is wrapped in a new TextAsset, and every dialog gets the same "OK"
		// button text.
		alert.content = DialogTexts.Select(t => new DialogContent { headingText = t[0], bodyText = Text(t[1]), buttonText = "OK" }).ToArray();
		return alert;
	}

	/// <summary>
	/// Reads the whole file from a "data" folder under the program's base directory. A missing file
	/// throws out of the calling builder.
	/// </summary>
	static string Data(string file) { return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", file)); }

	static void Title()
	{
		// A single skin is shared by every window in the title level.
		var skin = Skin();
		var cam = Make("Main Camera");
		// Unity's Camera.main looks a camera up by this tag.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<GUILayer>();
		var music = Make("Theme-Music");
		music.AddComponent<AudioSource>().clip = new AudioClip { name = "theme" };
		music.AddComponent<MusicFSM>();

		var logo = Make("Logo");
		var logoTexture = logo.AddComponent<GUITexture>();
		logoTexture.texture = Art("logo");
		// The negative offsets are half the width and height, so the 1024 × 512 image is centred
		// on the GUITexture's screen position.
		logoTexture.pixelInset = new Rect(-512, -256, 1024, 512);
		var splash = logo.AddComponent<Splash>();
		splash.guiSkin = skin;
		splash.dateText = Text("Version 1.0, December 2026");
		var multiplayer = logo.AddComponent<MultiplayerWindow>();
		multiplayer.guiSkin = skin;
		// Both word lists come from the data folder through Data, so the title level can only be
		// built when lexicon.txt and badwords.txt exist there.
		multiplayer.lexicon = Text(Data("lexicon.txt"));
		multiplayer.badWords = Text(Data("badwords.txt"));
		logo.AddComponent<StartMultiplayerWindow>().guiSkin = skin;
		logo.AddComponent<JoinMultiplayerWindow>().guiSkin = skin;

		var player = Make("WolfPlayer");
		player.AddComponent<CustomizeWolfWindow>().guiSkin = skin;
		// The customization preview wolf is a child of the player object at the origin, with the
		// same pelt names as the in-game wolves.
		var wolf = Make("Wolf", Vector3.zero, player);
		wolf.AddComponent<WolfPelts>().textureNames = Pelts;
		wolf.AddComponent<SkinnedMeshRenderer>();

		Alerts(skin);
		Make("Connection Tester").AddComponent<ServerConnectionTester>();
		// The connection tester flag follows Application.isEditor.
		Make("Network Tester").AddComponent<NetworkTester>().doConnectionTester = Application.isEditor;
		var net = Make("Network Controller");
		var controller = net.AddComponent<NetworkController>();
		net.AddComponent<NetworkView>();
		// Both wolf prefabs are built while the title level is being built. The network controller
		// keeps references to them, and GameWorld does not build them again.
		controller.wolfGhost = PlayerWolf(skin);
		controller.wolfMate = MateWolf(skin);
		Make("Window Manager").AddComponent<WindowManager>();
		Make("Graphics Check").AddComponent<DetermineSlowGraphicsCards>().shaderDetectFragmentPrograms = new Shader { name = "Fragment Program Test" };
	}

	static GameObject Pelt(GameObject wolf)
	{
		var pelt = Make("Wolf", wolf.transform.position, wolf);
		pelt.AddComponent<WolfPelts>().textureNames = Pelts;
		pelt.AddComponent<SkinnedMeshRenderer>();
		// The view point sits 1.5 units above the wolf's origin; a wolf at (0, 0, 0) gets its POV
		// at (0, 1.5, 0).
		Make("POV", wolf.transform.position + Vector3.up * 1.5f, wolf);
		return pelt;
	}

	static GameObject PlayerWolf(GUISkin skin)
	{
		var wolf = Engine.Prefab("Player Wolf");
		// Unlike the mate, the player wolf gets the input, walking and camera components and a
		// compass direction child.
		wolf.tag = "Player";
		Pelt(wolf);
		Make("CompassDirection", Vector3.zero, wolf);
		wolf.AddComponent<Physiology>().creatureType = CreatureType.Wolf;
		wolf.AddComponent<WolfWalker>();
		wolf.AddComponent<PlayerControlState>();
		wolf.AddComponent<WolfCamera>();
		wolf.AddComponent<WolfFSM>();
		wolf.AddComponent<PlayerNameDisplay>().guiSkin = skin;
		wolf.AddComponent<DeadState>();
		wolf.AddComponent<NetworkView>();
		// The capsule has radius 0.4 and length 1.6 along z, centred 0.4 up, and Body also adds
		// the Rigidbody.
		Body(wolf, 0.4f, 1.6f);
		return wolf;
	}

	static GameObject MateWolf(GUISkin skin)
	{
		var mate = Engine.Prefab("Mate Wolf");
		mate.tag = "Mate";
		Pelt(mate);
		mate.AddComponent<Physiology>().creatureType = CreatureType.Wolf;
		mate.AddComponent<WolfFSM>();
		mate.AddComponent<PlayerNameDisplay>().guiSkin = skin;
		mate.AddComponent<MateHealthUpdate>();
		mate.AddComponent<DeadState>();
		mate.AddComponent<NetworkView>();
		// The boid cap and the seek cap are both 8, so seeking cannot ask for more speed than the
		// boid allows.
		mate.AddComponent<BoidBase>().maxSpeed = 8;
		mate.AddComponent<SteeringSeek>().maxSpeed = 8;
		mate.AddComponent<WTRSwP>();
		Body(mate, 0.4f, 1.6f);
		return mate;
	}

	static GameObject Zone(GameObject creature, string zoneName, params string[] actions)
	{
		// The zone object is a child placed on the creature, and target points back to that
		// creature.
		var zone = Make("Zone", creature.transform.position, creature);
		var action = zone.AddComponent<ActionZone>();
		action.zoneName = zoneName;
		action.target = creature;
		// When no actions are passed, the ActionZone keeps whatever default the component has.
		if (actions.Length > 0) action.actions = actions;
		// The radius 1.5 trigger sphere goes on the zone child, not on the creature.
		Sphere(zone, 1.5f, true);
		return zone;
	}

	/// <summary>A scavenger: it seeks what it is sent to, and its attack zone bites what it touches.</summary>
	static GameObject Scavenger<T>(string name, Vector3 position, GameObject parent, CreatureType type, float health, float speed) where T : Component
	{
		// With no parent the scavenger is a standalone prefab, as for the grizzly, and position is
		// not applied to it. With a parent it is a child at position, as each coyote inside the
		// pack prefab is.
		var s = parent == null ? Engine.Prefab(name) : Make(name, position, parent);
		var phys = s.AddComponent<Physiology>();
		phys.creatureType = type;
		phys.creatureName = name;
		// Health starts equal to its maximum.
		phys.maxHealth = phys.health = health;
		// T is the creature's state machine, which is CoyoteFSM or GrizzlyFSM in GameWorld.
		s.AddComponent<T>();
		s.AddComponent<BoidBase>().maxSpeed = speed;
		s.AddComponent<SteeringSeek>().maxSpeed = speed;
		s.AddComponent<SteeringSeparation>();
		s.AddComponent<WTRSwP>();
		s.AddComponent<DeadState>();
		Body(s, 0.5f, 1.5f);
		// The attack trigger sits one unit along world z from position and has radius 1. Coyote 2
		// at (4, 0, 0) gets its attack zone at (4, 0, 1).
		Sphere(Make("Attack", position + Vector3.forward, s), 1f, true).gameObject.AddComponent<AttackZone>();
		// Only Bear gives a zone named "Grizzly"; every other type is named "Coyote".
		Zone(s, type == CreatureType.Bear ? "Grizzly" : "Coyote", "Bite");
		return s;
	}

	static GameObject CarcassPrefab()
	{
		var root = Engine.Prefab("Elk Carcass");
		var body = Make("Body", Vector3.zero, root);
		body.AddComponent<MeshRenderer>();
		var animation = body.AddComponent<Animation>();
		string[] stages = { "stage0", "stage1", "stage2", "stage3" };
		// Four one-second clips are each added under their own name, and the same stages array
		// becomes animationStageNames, so clip names and stage names always agree.
		foreach (string stage in stages) animation.AddClip(new AnimationClip { name = stage, length = 1 }, stage);
		var carcass = body.AddComponent<Carcass>();
		carcass.bodyRenderer = body;
		carcass.bodyTextureNames = new[] { "carcass_bones", "carcass_eaten", "carcass_opened", "carcass_whole" };
		carcass.animationObject = body;
		carcass.animationStageNames = stages;
		// The carcass is pointed at the root, so destroying that object also takes the Body child
		// with it.
		carcass.vanishDestroyGO = root;
		var zone = body.AddComponent<ActionZone>();
		zone.zoneName = "Elk Carcass";
		zone.actions = new[] { "Eat" };
		// Here the trigger sphere and the Eat zone sit on Body itself, rather than on a separate
		// child as the Zone helper makes.
		Sphere(body, 1.5f, true);
		body.AddComponent<NetworkView>();
		return root;
	}

	static void Elk(GameObject herd, int i)
	{
		// Elks stand on a 4-unit grid, three to a row, using integer division. Indexes 0 to 4 give
		// offsets (0, 0), (4, 0), (8, 0), (0, 4) and (4, 4). Elk 4 of the herd at (1040, 0, 1030)
		// stands at (1044, 0, 1034).
		var elk = Make("Elk " + i, herd.transform.position + new Vector3(i % 3 * 4, 0, i / 3 * 4), herd);
		var phys = elk.AddComponent<Physiology>();
		phys.creatureType = CreatureType.Elk;
		// Even indexes are cows and odd are bulls, so elks 0, 2 and 4 are cows. The name and the
		// zone's label follow from the sex.
		phys.sex = i % 2 == 0 ? Sex.Female : Sex.Male;
		phys.creatureName = phys.sex == Sex.Female ? "Cow Elk" : "Bull Elk";
		phys.maxHealth = phys.health = 200;
		elk.AddComponent<ElkFSM>();
		elk.AddComponent<BoidBase>().maxSpeed = 3;
		elk.AddComponent<SteeringWander>();
		elk.AddComponent<SteeringCohesion>();
		elk.AddComponent<SteeringSeparation>();
		var flee = elk.AddComponent<SteeringFleeEnemies>();
		// Elks flee from wolves, coyotes and grizzlies, at the same speed cap of 3 as their boid.
		flee.enemyTypes.WolfFSM = flee.enemyTypes.CoyoteFSM = flee.enemyTypes.GrizzlyFSM = true;
		flee.maxSpeed = 3;
		elk.AddComponent<SteeringAvoidObstacles>();
		elk.AddComponent<WTRSwP>();
		elk.AddComponent<DeadState>();
		// The capsule has radius 0.8 and length 2.5, so its centre is at y 0.8.
		Body(elk, 0.8f, 2.5f);
		var body = Make("Body", elk.transform.position, elk);
		body.AddComponent<SkinnedMeshRenderer>();
		body.AddComponent<Animation>();
		var trail = Make("Scent Trail", elk.transform.position, elk);
		trail.AddComponent<LayDownScentTrail>();
		// In Unity's legacy ParticleEmitter, maxEnergy is the longest particle lifetime in
		// seconds, so trail particles can last up to 600 seconds.
		trail.AddComponent<ParticleEmitter>().maxEnergy = 600;
		trail.AddComponent<ParticleRenderer>();
		Zone(elk, phys.creatureName, "Bite");
	}

	/// <summary>A stranger pack's wolf, met in a social scene.</summary>
	static NPCWolfDefinition Stranger(string name, GameObject pack, int i)
	{
		// Members are spaced 3 units apart along x by index, so Ash stands at the pack and Birch 3
		// units east.
		var wolf = Make(name, pack.transform.position + new Vector3(i * 3, 0, 0), pack);
		wolf.tag = "SocialWolf";
		var phys = wolf.AddComponent<Physiology>();
		phys.creatureType = CreatureType.Wolf;
		phys.creatureName = name;
		// The pack name is the pack object's name, "Stranger Pack" when called from GameWorld.
		phys.packName = pack.name;
		// The rule is the reverse of the elk rule: even indexes are male, so Ash is male and Birch
		// female.
		phys.sex = i % 2 == 0 ? Sex.Male : Sex.Female;
		Zone(wolf, name, "Greet");
		// The definition is added last, after the wolf's Physiology and greeting zone already
		// exist.
		return wolf.AddComponent<NPCWolfDefinition>();
	}

	/// <summary>The editor's tree shadow scene: the park's trees under "The Camera".</summary>
	static void TreeShadows()
	{
		// Ground is seeded, so this terrain has exactly the same trees as the game world's park.
		Make("Terrain").AddComponent<Terrain>().terrainData = Ground("Park");
		Make("The Camera", new Vector3(100, 500, 100)).AddComponent<Camera>();
		Make("Tree Shadow Capturer").AddComponent<TreeShadowCapturer>();
	}

	static TerrainData Ground(string name)
	{
		// The fixed seed of 1 gives the same sequence on every call. Each tree draws x and then z,
		// in index order, because ToArray enumerates in order.
		var rng = new System.Random(1);
		var trees = Enumerable.Range(0, 60).Select(i => new TreeInstance
		{
			position = new Vector3(0.35f + (float)rng.NextDouble() * 0.3f, 0, 0.35f + (float)rng.NextDouble() * 0.3f),
			prototypeIndex = i % 6
		}).ToArray();
		return new TerrainData { name = name, size = new Vector3(2000, 600, 2000), treeInstances = trees };
	}

	static void GameWorld()
	{
		var skin = Skin();
		var ground = Make("Terrain");
		// The terrain's layer is the one whose bit CarcassTrigger's terrainMask selects further
		// down.
		ground.layer = Layers.scape;
		ground.AddComponent<Terrain>().terrainData = Ground("Park");
		// Engine.Start clears assets, so this entry exists only after this builder has run. Its
		// trees match the park's, since Ground is seeded.
		Engine.assets["Terrain Amethyst Mountain 4 splat"] = Ground("Park, 4 splat");

		// The main camera starts near the map's centre, 10 units short of the spawn point at
		// (1000, 0, 1000).
		var main = Make("Main Camera", new Vector3(1000, 5, 990));
		main.tag = "MainCamera";
		main.AddComponent<Camera>();
		// The scent camera is a child at the main camera's position, and sees only 60 units out.
		Make("Scent Camera", main.transform.position, main).AddComponent<Camera>().farClipPlane = 60;
		var ui = Make("UI Camera");
		ui.AddComponent<Camera>();
		ui.AddComponent<GUILayer>();
		var mapCam = Make("Map Camera", new Vector3(1000, 1500, 1000));
		mapCam.AddComponent<Camera>();
		// The map camera starts inactive, and WorldMap is given a reference to it.
		mapCam.active = false;
		Make("Map Plane").AddComponent<WorldMap>().mapCam = mapCam;
		Make("Sun single light").AddComponent<Light>();
		var water = Make("Water Features");
		Make("Lake", new Vector3(1400, 0, 800), water).AddComponent<Water>();

		var mission = Make("MissionManager").AddComponent<MissionFSM>();
		// The carcass template is built first because the carcass trigger below reuses the same
		// object.
		mission.carcassPrefab = CarcassPrefab();
		mission.coyotePackPrefab = Engine.Prefab("Coyote Pack");
		mission.coyotePackPrefab.AddComponent<FlockBase>();
		// The pack prefab must be assigned before this loop, since each coyote is parented to it.
		// The three coyotes sit at x 0, 2 and 4, with health 60 and speed 6.
		for (int i = 0; i < 3; i++) Scavenger<CoyoteFSM>("Coyote", new Vector3(i * 2, 0, 0), mission.coyotePackPrefab, CreatureType.Coyote, 60, 6);
		// The grizzly is a standalone prefab with health 300 and speed 5.
		mission.grizzlyPrefab = Scavenger<GrizzlyFSM>("Grizzly", Vector3.zero, null, CreatureType.Bear, 300, 5);
		Alerts(skin);
		Make("Window Manager").AddComponent<WindowManager>();
		Make("Graphics Check").AddComponent<DetermineSlowGraphicsCards>().shaderDetectFragmentPrograms = new Shader { name = "Fragment Program Test" };

		var options = Make("Options");
		options.AddComponent<OptionsMenu>().guiSkin = skin;
		var quality = options.AddComponent<QualityMenu>();
		quality.guiSkin = skin;
		quality.lightMap = Art("lightmap");
		quality.lightMapTreeShadows = Art("lightmap_tree_shadows");
		options.AddComponent<QuitWindow>().guiSkin = skin;
		options.AddComponent<CreditsWindow>().guiSkin = skin;
		var legend = options.AddComponent<KeyboardLegendWindow>();
		legend.guiSkin = skin;
		legend.imageWidth = 800;
		legend.imageHeight = 400;
		options.AddComponent<HelpWindow>().guiSkin = skin;
		options.AddComponent<StatsWindow>().guiSkin = skin;
		options.AddComponent<AveragedFPS>();
		var chat = Make("Chat Window");
		chat.AddComponent<ChatWindow>().guiSkin = skin;
		chat.AddComponent<NetworkView>();

		// Each side is placed by world position, so the parent's own position does not shift them.
		var fence = Make("Outer fence 2k", new Vector3(1000, 0, 1000));
		// Back and front lie at z 1800 and 200, left and right at x 200 and 1800. Each is 1600
		// long, 4 high and 1 thick, closing a square that runs from 200 to 1800 on both axes
		// around (1000, 1000).
		foreach (var (side, at, size) in new[] {
			("Back", new Vector3(1000, 0, 1800), new Vector3(1600, 4, 1)), ("Front", new Vector3(1000, 0, 200), new Vector3(1600, 4, 1)),
			("Left", new Vector3(200, 0, 1000), new Vector3(1, 4, 1600)), ("Right", new Vector3(1800, 0, 1000), new Vector3(1, 4, 1600)) })
		{
			var part = Make(side, at, fence);
			part.layer = Layers.obstacles;
			part.AddComponent<BoxCollider>().size = size;
		}
		Make("WolfPlayerSpawn", new Vector3(1000, 0, 1000));

		var displays = Make("Wolf Displays");
		var meters = displays.AddComponent<WolfMeters>();
		displays.AddComponent<GUIText>();
		displays.AddComponent<AudioSource>();
		meters.guiSkin = skin;
		meters.healthTex = new Texture2D[10];
		meters.energyTex = new Texture2D[10];
		meters.heartTex = Art("mate_heart");
		meters.bonusTex = Art("mate_bonus");
		meters.fullSound = new AudioClip { name = "full" };
		meters.healthMeter = Make("Health Meter", Vector3.zero, displays).AddComponent<GUITexture>();
		meters.energyMeter = Make("Energy Meter", Vector3.zero, displays).AddComponent<GUITexture>();
		Make("wolfMateStatus").AddComponent<GUITexture>();
		Make("wolfMateStatusBG").AddComponent<GUITexture>().texture = Art("mate_status_bg");
		var messages = Make("Messages");
		messages.AddComponent<GUIText>();
		messages.AddComponent<Messenger>();

		// The name starts with a space, so any lookup by name must include it.
		Make(" Scent Controller").AddComponent<ScentController>();
		Make("Scent Reader").AddComponent<RaycastForScents>().guiSkin = skin;
		var prey = Make("Prey Data");
		var preyData = prey.AddComponent<PreyData>();
		preyData.nameText = prey.AddComponent<GUIText>();
		preyData.lifeMeter = prey.AddComponent<GUITexture>();
		preyData.lifeMeter.texture = Art("lifebar");
		// The life bar is 200 × 16 pixels, drawn from the GUITexture's position up and to the
		// right.
		preyData.lifeMeter.pixelInset = new Rect(0, 0, 200, 16);
		preyData.currentTargetArrow = Make("Target Arrow");
		prey.AddComponent<GUIObject>();
		prey.AddComponent<Cursor3D>();
		var compass = Make("Compass");
		compass.AddComponent<CompassController>().compassCams = new[] { Make("Compass Camera", Vector3.zero, compass) };
		// GetComponent returns the controller added just above, so the cameras and the mate marker
		// end up on one component.
		compass.GetComponent<CompassController>().mateMarker = Make("Mate Marker", Vector3.zero, compass).transform;
		Make("Compass Dial").AddComponent<CompassRotate>();
		Make("Player Names").AddComponent<TogglePlayerName>();

		var trigger = Make("Carcass Trigger", new Vector3(960, 0, 1040));
		var carcassTrigger = trigger.AddComponent<CarcassTrigger>();
		carcassTrigger.carcassPrefab = mission.carcassPrefab;
		// The trigger spawns from the same carcass template that MissionFSM holds.
		carcassTrigger.spawnsCoyote = carcassTrigger.spawnsGrizzly = true;
		carcassTrigger.previewPlume = Make("Plume", trigger.transform.position, trigger);
		// The mask has only the terrain's layer bit set, matching ground.layer above.
		carcassTrigger.terrainMask = 1 << Layers.scape;
		Sphere(trigger, 8, true);

		var herd = Make("Elk Herd", new Vector3(1040, 0, 1030));
		herd.AddComponent<FlockBase>();
		for (int i = 0; i < 5; i++) Elk(herd, i);

		var pack = Make("Stranger Pack", new Vector3(1200, 0, 1200));
		var strangers = pack.AddComponent<NPCPackDefinition>();
		// Select passes each name with its index, so Ash gets 0 and Birch 1 in Stranger.
		strangers.packMembers = new[] { "Ash", "Birch" }.Select((n, i) => Stranger(n, pack, i)).ToArray();
		var territory = Make("Stranger Territory", pack.transform.position);
		// The trigger is given the in-scene NPCPackDefinition, not a prefab.
		territory.AddComponent<StrangerWolfTrigger>().npcPackPrefab = strangers;
		// The territory trigger has a radius of 30 around the pack's position.
		Sphere(territory, 30, true);
		var marker = Make("Territory Scent", territory.transform.position, territory);
		var spokes = marker.AddComponent<LayDownScentTrail>();
		spokes.autoStart = false;
		spokes.spokeDropSpacing = 2;
		marker.AddComponent<ParticleEmitter>().maxEnergy = 600;
		marker.AddComponent<ParticleRenderer>();

		// The lake teleport stands 20 units west of the lake at (1400, 0, 800). The territory
		// teleport stands 15 units short of the pack on both axes.
		Make("Teleports").AddComponent<Teleports>().teleports = new[] {
			Make("Teleport Lake", new Vector3(1380, 0, 800)).transform, Make("Teleport Territory", new Vector3(1185, 0, 1185)).transform };
	}
}
